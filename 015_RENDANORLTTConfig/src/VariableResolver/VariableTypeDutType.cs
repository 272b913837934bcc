/*
 * Supplies {DUTTYPE} from DutType; an empty value makes the resolver write NOTSET.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeDutType : IVariableType
  {
    public string ID { get; private set; }

    public VariableTypeDutType()
    {
      ID = "DUTTYPE";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return data.DutType;
    }
  }
}
