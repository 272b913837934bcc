namespace RENDANOR.Licensing
{
    /// <summary>
    /// Format of the license file and rule of the machine fingerprint:
    /// version1 = 3-line file, version2 = 4-line file, version3 = encrypted XML.
    /// </summary>
    public enum Version
    {
        version1,
        version2,
        version3
    }
}
