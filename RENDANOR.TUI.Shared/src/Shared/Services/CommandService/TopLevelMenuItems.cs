namespace RENDANOR.TUI.Shared.Services.CommandService
{
  /// <summary>
  /// Top-level menus numbered 0 (FILE_MENU) to 7 (HELP_MENU) in declaration order.
  /// </summary>
  public enum TopLevelMenuItems
  {
    FILE_MENU = 0,
    VIEW_MENU,
    DATA_MENU,
    EXEC_MENU,
    TOOLS_MENU,
    CONFIG_MENU,
    WINDOW_MENU,
    HELP_MENU
  }
}
