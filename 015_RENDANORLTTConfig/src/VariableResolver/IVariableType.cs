/*
 * One token kind: ID is the text between braces, and GetMessage returns its value.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public interface IVariableType
  {
    string ID { get; }
    string GetMessage(IVariableResolverData data);
  }
}
