/*
 * Declares the string command identifiers used across the command service and maps some of them to
 * icon names. Each constant's value equals its own name, grouped by comment into menus, top-level
 * commands, execution control, system status, project, statistics and configuration.
 * IconLookupTable pairs identifiers with icon keys, and besides these constants it also holds
 * literal keys that exist only in the table. Identifiers and icon keys are plain strings, so a
 * lookup succeeds only on an exact, case-sensitive match.
 */
using System.Collections.Generic;

namespace RENDANOR.TUI.Shared.Services.CommandService
{
    /// <summary>
    /// Static holder only; apart from the constants, its one piece of state is the icon table,
    /// built once when the type is first used.
    /// </summary>
    public static class CommandIDs
    {
        /* Main menu commands */
        public const string FILE_MENU    = "FILE_MENU";
        public const string VIEW_MENU    = "VIEW_MENU";
        public const string DATA_MENU    = "DATA_MENU";
        public const string EXEC_MENU    = "EXEC_MENU";
        public const string TOOLS_MENU   = "TOOLS_MENU";
        public const string CONFIG_MENU  = "CONFIG_MENU";
        public const string WINDOW_MENU  = "WINDOW_MENU";
        public const string HELP_MENU    = "HELP_MENU";

        /* top level commands */
        public const string MAIN_OPEN_PRJ_MAN = "MAIN_OPEN_PRJ_MAN";
        /// <summary>
        /// Each value repeats its constant name, so a raw ID string in a log or a comparison reads
        /// exactly as the constant's name.
        /// </summary>
        public const string MAIN_OPEN_PROJECT = "MAIN_OPEN_PROJECT";
        public const string MAIN_CLOSE_PROJECT = "MAIN_CLOSE_PROJECT";
        public const string MAIN_EXIT_APPLICATION = "MAIN_EXIT_APPLICATION";
        public const string MAIN_SWITCH_TO_STD_UI = "MAIN_SWITCH_TO_STD_UI";
        public const string MAIN_SWITCH_TO_DCK_UI = "MAIN_SWITCH_TO_DCK_UI";
        public const string MAIN_NAV_PREV = "MAIN_NAV_PREV";
        public const string MAIN_NAV_NEXT = "MAIN_NAV_NEXT";
        public const string MAIN_TOGGLE_FULLSCR = "MAIN_TOGGLE_FULLSCR";
        public const string MAIN_HELP = "MAIN_HELP";
        public const string MAIN_ABOUT = "MAIN_ABOUT";
        public const string MAIN_EMPTY = "MAIN_EMPTY";

        /// <summary>
        /// Settings and layout commands; the three layout entries have icons in the table, the two
        /// settings entries do not.
        /// </summary>
        public const string MAIN_IMPORT_SETTINGS = "MAIN_IMPORT_SETTINGS";
        public const string MAIN_EXPORT_SETTINGS = "MAIN_EXPORT_SETTINGS";
        public const string MAIN_RESTORE_DEFAULT_LAYOUT = "MAIN_RESTORE_DEFAULT_LAYOUT";
        public const string MAIN_EXPORT_LAYOUT = "MAIN_EXPORT_LAYOUT";
        public const string MAIN_IMPORT_LAYOUT = "MAIN_IMPORT_LAYOUT";

        /* TestStand command ids */
        public const string TC_ABORT = "TC_ABORT";
        /// <summary>
        /// Execution-control identifiers. Not all have icons: TC_BREAKONFIRSTSTEP,
        /// TC_CLOSE_SELECTED_EXECUTION, TC_OPEN_PRJ_FILE, TC_RUN_SELECTED and the three step
        /// commands have no table entry.
        /// </summary>
        public const string TC_BREAKONFIRSTSTEP = "TC_BREAKONFIRSTSTEP";
        public const string TC_CFG_ADAPTERS = "TC_CFG_ADAPTERS";
        public const string TC_CFG_STATIONOPTIONS = "TC_CFG_STATIONOPTIONS";
        public const string TC_CFG_SEARCHDIRS = "TC_CFG_SEARCHDIRS";
        /// <summary>
        /// Tracing on and off are two separate identifiers with separate icons rather than one
        /// toggle ID.
        /// </summary>
        public const string TC_CFG_TRACING_ON = "TC_CFG_TRACING_ON";
        public const string TC_CFG_TRACING_OFF = "TC_CFG_TRACING_OFF";
        public const string TC_CLOSE_ALL_EXECUTIONS = "TC_CLOSE_ALL_EXECUTIONS";
        public const string TC_CLOSE_SELECTED_EXECUTION = "TC_CLOSE_SELECTED_EXECUTION";
        public const string TC_LOGIN = "TC_LOGIN";
        public const string TC_LOGOUT = "TC_LOGOUT";
        public const string TC_OPEN_PRJ_FILE = "TC_OPEN_PRJ_FILE";
        public const string TC_PAUSE_SELECTED = "TC_PAUSE_SELECTED";
        public const string TC_PAUSE_ALL = "TC_PAUSE_ALL";
        public const string TC_RESUME_ALL = "TC_RESUME_ALL";
        public const string TC_RESUME_SELECTED = "TC_RESUME_SELECTED";
        public const string TC_RUN_MAINSEQUENCE = "TC_RUN_MAINSEQUENCE";
        public const string TC_RUN_SELECTED = "TC_RUN_SELECTED";
        public const string TC_START = "TC_START";
        public const string TC_STEP_INTO = "TC_STEP_INTO";
        public const string TC_STEP_OVER = "TC_STEP_OVER";
        public const string TC_STEP_OUT = "TC_STEP_OUT";
        public const string TC_STOP = "TC_STOP";
        public const string TC_TERM_ALL = "TC_TERM_ALL";
        public const string TC_TERM_SELECTED = "TC_TERM_SELECTED";
        public const string TC_TOOLS = "TC_TOOLS";
        public const string TC_UNLOAD_ALL_MODULES = "TC_UNLOAD_ALL_MODULES";

        /* SystemStatus commands */
        public const string SYSSTAT_ACK_ERROR = "SYSSTAT_ACK_ERROR";

        /* Project command ids */
        public const string PROJECT_SHOW_HELP = "PROJECT_SHOW_HELP";

        /* Statistics commands ids */
        public const string STATISTICS_RESET_PRODUCT = "STATISTICS_RESET_PRODUCT";
        /// <summary>
        /// The three statistics resets share the "appbar_reset" icon in the table, as do the
        /// literal RESET_* keys.
        /// </summary>
        public const string STATISTICS_RESET_SESSION = "STATISTICS_RESET_SESSION";
        public const string STATISTICS_RESET_ALL    = "STATISTICS_RESET_ALL";

        /* Configuration command ids */
        public const string CONFIG_SHOW_OPTIONS = "CONFIG_SHOW_OPTIONS";

        /// <summary>
        /// Maps command identifier to icon key; several commands share one icon, e.g. TC_START,
        /// TC_RUN_MAINSEQUENCE and both resume commands all map to "appbar_control_play". The
        /// collection initializer calls Add for each pair, so a duplicate key would throw during
        /// type initialization and make first access to the type fail with
        /// TypeInitializationException. The field is public, static and not readonly, so any code
        /// can edit or replace it. Identifiers without an entry (for example TC_STEP_INTO) make the
        /// indexer throw KeyNotFoundException, so lookups need TryGetValue or ContainsKey.
        /// </summary>
        public static Dictionary<string, string> IconLookupTable = new Dictionary<string, string>
        {
            { TC_ABORT, "appbar_sign_stop" },
            { TC_START, "appbar_control_play" },
            { TC_RUN_MAINSEQUENCE, "appbar_control_play" },
            { TC_RESUME_ALL, "appbar_control_play" },
            { TC_RESUME_SELECTED, "appbar_control_play" },
            { TC_STOP, "appbar_control_stop" },
            { TC_TERM_ALL, "appbar_stop" },
            { TC_TERM_SELECTED, "appbar_stop" },
            { TC_PAUSE_ALL, "custom_control_pause" },
            { TC_PAUSE_SELECTED, "custom_control_pause" },
            { TC_LOGIN, "appbar_user" },
            { TC_LOGOUT, "appbar_user_delete" },
            { TC_TOOLS, "appbar_tools" },
            { TC_UNLOAD_ALL_MODULES, "appbar_inbox_out" },
            { TC_CFG_ADAPTERS, "appbar_list_gear" },
            { TC_CFG_TRACING_ON, "appbar_list_reorder_down" },
            { TC_CFG_TRACING_OFF, "appbar_list_delete_inline" },
            { TC_CFG_STATIONOPTIONS, "appbar_network_server" },
            { TC_CFG_SEARCHDIRS, "appbar_page_search" },
            { TC_CLOSE_ALL_EXECUTIONS, "appbar_layer_delete" },
            { MAIN_RESTORE_DEFAULT_LAYOUT, "appbar_window_restore" },
            { MAIN_EXPORT_LAYOUT, "appbar_window_minimize" },
            { MAIN_IMPORT_LAYOUT, "appbar_window_maximize" },
            { MAIN_SWITCH_TO_STD_UI, "application_operator" },
            { MAIN_OPEN_PRJ_MAN, "appbar_folder_puzzle" },
            { MAIN_OPEN_PROJECT, "appbar_folder_open" },
            { MAIN_CLOSE_PROJECT, "appbar_layer_delete" },
            { MAIN_EXIT_APPLICATION, "appbar_power" },
            { CONFIG_SHOW_OPTIONS, "appbar_table_select" },
            { STATISTICS_RESET_PRODUCT, "appbar_reset" },
            { STATISTICS_RESET_SESSION, "appbar_reset" },
            { STATISTICS_RESET_ALL, "appbar_reset" },

            /* Command IDs for LCaT-based projects  */
            { "SHOW_DASHBOARD_VIEW", "appbar_devcenter" },
            { "SHOW_EXECUTION_VIEW", "appbar_list_reorder_down" },
            { "SHOW_SEQUENCEFILE_VIEW", "appbar_list" },
            { "SHOW_EXECHISTORY", "appbar_list_check" },
            { "SHOW_ERROR_STATISTICS", "appbar_bug" },
            { "SHOW_SYSTEM_STATUS", "appbar_medical_pulse" },
            { "SHOW_TEMP_GLOBAL_EDITOR", "appbar_interface_textbox" },

            /* Command IDs for TMS-based projects  */
            { "SHOW_UUT_OVERVIEW", "appbar_tiles_four" },
            { "File", "appbar_cabinet_files_variant" },
            { "View", "appbar_monitor" },
            { "Data", "appbar_database" },
            { "Execution", "appbar_cogs" },
            { "Configure", "appbar_cog" },
            { "TC_EEP_Test UUTs", "appbar_control_play" },
            { "TC_EEP_Single Pass", "appbar_control_play" },
            { "TC_CEP_Result Processing...", "appbar_page_edit" },
            { "TC_CEP_Model Options...", "appbar_database" },
            { "RESET_STATISTICS", "appbar_reset" },
            { "RESET_EXECHISTORY", "appbar_reset" },
            { "RESET_ERROR_STATISTICS", "appbar_reset" },
            { "SHOW_REPORT_VIEW", "report_file" },
            { "SHOW_VARIABLES_VIEW", "appbar_page_corner_cells" },
            { "SHOW_RESULT_STATISTICS", "appbar_pie_quarter"}
        };
    }
}
