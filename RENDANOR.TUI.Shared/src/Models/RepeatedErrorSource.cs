/*
 * Scope for grouping repeated errors: product, panel, carrier or global.
 */
namespace RENDANOR.TUI.Models
{
    public enum RepeatedErrorSource
    {
        Product,
        Panel,
        Carrier,
        Global
    }
}
