/*
 * Three value kinds. Inside this namespace the name takes precedence over the imported
 * System.ValueType.
 */
namespace RENDANOR.TUI.Models
{
    using System;

    public enum ValueType
    {
        String,
        Numeric,
        Boolean
    }
}
