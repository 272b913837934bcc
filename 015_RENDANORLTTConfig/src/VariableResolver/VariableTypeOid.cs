/*
 * Supplies {OID} from TestOrderID; an empty value makes the resolver write NOTSET.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeOid : IVariableType
  {
    public string ID { get; private set; }
    public VariableTypeOid()
    {
      ID = "OID";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return data.TestOrderID;
    }
  }
}
