namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Kind of data in a UUT result data message, taken from its numeric part: the result itself
    /// or a reference (path) to it.
    /// </summary>
    public enum HARDWARE_PROXY_RESULTS_TYPE
    {
        Content = 0,
        Reference = 1
    }
}
