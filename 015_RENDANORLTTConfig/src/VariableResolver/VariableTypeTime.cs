/*
 * Supplies {TIME} as DateAndTime formatted HHmmss: 24-hour hours, then minutes and seconds, with
 * no separators.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeTime : IVariableType
  {
    public string ID { get; private set; }
    public VariableTypeTime()
    {
      ID = "TIME";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return data.DateAndTime.ToString("HHmmss");
    }
  }
}
