/*
 * Returned by GetVariableType when no known ID matches a segment; its value is always null.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeInvalid : IVariableType
  {
    public string ID { get; private set; }

    public VariableTypeInvalid()
    {
      ID = "INVALID";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return null;
    }
  }
}
