/*
 * Variable type with ID "PID" whose message is the resolver data's ProjectID, returned unchanged.
 */
using RENDANOR.LTT.Config.VariableResolver;

public class VariableTypePid : IVariableType
{
    public string ID { get; private set; }

    public VariableTypePid()
    {
        ID = "PID";
    }

    public string GetMessage(IVariableResolverData data)
    {
        return data.ProjectID;
    }
}
