/*
 * Supplies {DATE} as DateAndTime formatted yyyyMMdd: a four-digit year, then two-digit month and
 * day, with no separators.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeDate : IVariableType
  {
    public string ID { get; private set; }
    public VariableTypeDate()
    {
      ID = "DATE";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return data.DateAndTime.ToString("yyyyMMdd");
    }
  }
}
