/*
 * Holds the values the resolver substitutes for its tokens; DateAndTime is written back by the
 * resolver when it is unset.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public interface IVariableResolverData
  {
    string ProjectID { get; set; }
    string TestOrderID { get; set; }
    string DutType { get; set; }
    string DutName { get; set; }
    System.DateTime DateAndTime { get; set; }
    string Separator { get; set; }
  }
}
