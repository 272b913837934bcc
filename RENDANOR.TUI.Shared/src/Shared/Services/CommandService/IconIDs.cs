/*
 * String keys naming the icons used by toolbar and menu commands.
 */
namespace RENDANOR.TUI.Shared.Services.CommandService
{
  public static class IconIDs
  {
    public const string TC_ABORT = "appbar_sign_stop";
    public const string TC_START = "appbar_control_play";
    /// <summary>
    /// TC_RESUME has the same value as TC_START, so both commands show the same icon.
    /// </summary>
    public const string TC_RESUME = "appbar_control_play";
    public const string TC_STOP = "appbar_control_stop";
    /// <summary>
    /// TC_TERM and TC_STOP are distinct keys, so terminate and stop show different icons.
    /// </summary>
    public const string TC_TERM = "appbar_stop";
    /// <summary>
    /// TC_PAUSE is the only key here with the custom_ prefix; every other key starts with appbar_.
    /// </summary>
    public const string TC_PAUSE = "custom_control_pause";
    public const string TC_LOGIN = "appbar_user";
    public const string TC_LOGOUT = "appbar_user_delete";
    public const string TC_TOOLS = "appbar_tools";
    public const string TC_UNLOAD_ALL_MODULES = "appbar_inbox_out";
    public const string TC_CFG_ADAPTERS = "appbar_list_gear";
    public const string TC_CFG_STATIONOPTIONS = "appbar_network_server";
    public const string TC_CFG_SEARCHDIRS = "appbar_page_search";
    public const string TC_CLOSE_ALL_EXECUTIONS = "appbar_layer_delete";
    public const string CONFIGURE = "appbar_cog";
    public const string RESET_DATA = "appbar_reset";
    public const string STATISTICS = "appbar_pie_quarter";
  }
}
