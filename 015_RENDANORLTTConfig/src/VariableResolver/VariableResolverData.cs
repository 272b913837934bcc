/*
 * Default resolver data: empty strings, and DateAndTime at MinValue so the resolver stamps the
 * current time on first use. The separator comes from the main config, which must already be
 * loaded.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableResolverData : IVariableResolverData
  {
    public string ProjectID { get; set; }
    public string TestOrderID { get; set; }
    public string DutType { get; set; }
    public string DutName { get; set; }
    public System.DateTime DateAndTime { get; set; }
    public string Separator { get; set; }

    public VariableResolverData()
    {
      ProjectID = string.Empty;
      TestOrderID = string.Empty;
      DutType = string.Empty;
      DutName = string.Empty;
      DateAndTime = System.DateTime.MinValue;
      Separator = GlobalConfig.MainConfig.Paths.PathItemSeparator;
    }
  }
}
