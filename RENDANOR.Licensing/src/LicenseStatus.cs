namespace RENDANOR.Licensing
{
    /// <summary>
    /// Result of a license check.
    /// </summary>
    public enum LicenseStatus
    {
        Invalid,
        Valid,
        Trial,
        InTrial = Trial
    }
}
