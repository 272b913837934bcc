/*
 * Supplies {DUT} from DutName; an empty name makes the resolver write NOTSET.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeDut : IVariableType
  {
    public string ID { get; private set; }
    public VariableTypeDut()
    {
      ID = "DUT";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return data.DutName;
    }
  }
}
