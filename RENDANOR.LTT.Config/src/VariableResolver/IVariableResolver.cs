/*
 * Declares the contracts for variable resolution: an IVariableType with a fixed ID builds its text
 * in GetMessage from the project, order, device, time and separator values.
 */
using System;

namespace RENDANOR.LTT.Config.VariableResolver
{
    public interface IVariableResolverData
    {
        string ProjectID { get; set; }
        string TestOrderID { get; set; }
        string DutType { get; set; }
        string DutName { get; set; }
        DateTime DateAndTime { get; set; }
        string Separator { get; set; }
    }

    public interface IVariableType
    {
        string ID { get; }

        string GetMessage(IVariableResolverData data);
    }
}
