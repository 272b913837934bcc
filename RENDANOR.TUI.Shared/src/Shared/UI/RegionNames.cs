namespace RENDANOR.TUI.Shared.UI
{
  /// <summary>
  /// String constants naming UI regions, so every module uses identical region keys.
  /// </summary>
  public static class RegionNames
  {
    public const string StandardRegion = "StandardRegion";
    public const string DockingMainRegion = "DockingMainRegion";
    public const string DockingLeftRegion = "DockingLeftRegion";
  }
}
