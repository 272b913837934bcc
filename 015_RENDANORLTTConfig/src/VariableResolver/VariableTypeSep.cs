/*
 * Supplies {SEP} from Separator, which RemoveNotSetValues also uses to drop an emptied item.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableTypeSep : IVariableType
  {
    public string ID { get; private set; }
    public VariableTypeSep()
    {
      ID = "SEP";
    }

    public string GetMessage(IVariableResolverData data)
    {
      return data.Separator;
    }
  }
}
