/*
 * Keeps the tools menu in step with the test engine's tool menu for the current user. On each user
 * change it removes the commands it added before, then registers one command for each run-time
 * menu item whose text matches an allowed edit-time item. Initialize must run first, since it
 * fetches the engine and subscribes to the user-changed event, which is handled on the UI thread.
 */
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Shared.Base;
using NationalInstruments.TestStand.Interop.API;
using Prism.Mef.Modularity;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using RENDANOR.TUI.Shared.Services.CommandService;
using Prism.Commands;
using Prism.Events;

namespace RENDANOR.TUI.Modules
{

    [ModuleExport(typeof(ToolsMenu))]
    [Export]
    public class ToolsMenu : ModuleBase
    {
        private Engine engine;
        /// <summary>
        /// Keyed by the evaluated item text; the keys also give the command ids to remove on the
        /// next update.
        /// </summary>
        private Dictionary<string, EditTimeMenuItem> registeredEditItems = new Dictionary<string, EditTimeMenuItem>();

        public override void Initialize()
        {
            engine = TestController.ApplicationManager.GetEngine();
            SharedEvents.GetEvent<CurrentUserChangedEvent>().Subscribe(arg =>
            {
                SharedEvents_CurrentUserChanged(arg);
            }, ThreadOption.UIThread);
        }

        private void SharedEvents_CurrentUserChanged(UserChangedEventArgs e)
        {
            AppLog.Debug("User changed ({0}), updating Tool menu...", e.User != null && e.User.UserName != null ? e.User.UserName : "logged out...");
            UpdateToolMenu();
        }

        public void UpdateToolMenu()
        {
            EditTimeMenuItems items = engine.GetEditTimeToolMenuItems(0);
            
            // Last update's commands are removed before rebuilding, so items no longer offered do
            // not stay in the menu.
            foreach (string item in registeredEditItems.Keys)
            {
                string cmdId = GetToolMenuCmdId(item);
                AppLog.Debug("Removing command (tool menu item) from registry: {0}", cmdId);
                CmdRegistry.Remove(cmdId);
            }

            registeredEditItems.Clear();

            foreach (EditTimeMenuItem mi in items)
            {
                // Editable items count as custom and the others as built-in; each kind is kept
                // only when its setting allows it.
                if ((mi.Editable && Settings.ShowCustomToolMenuItems) || (!mi.Editable && Settings.ShowBuiltInToolMenuItems))
                {
                    try
                    {
                        Expression expr = engine.NewExpression();
                        expr.Text = mi.ItemTextExpression;
                        // The item text is an expression, so it is evaluated to get the displayed
                        // text. An item whose expression fails is logged and left out, and when
                        // two items give the same text, the last one is kept.
                        string key = expr.Evaluate(null, 0).GetValString("", 0);
                        AppLog.Debug("Found custom tool menu entry: {0}", key);
                        registeredEditItems[key] = mi;
                    }
                    catch (Exception ex)
                    {
                        AppLog.Debug(ex, "Evaluation of menuitemtext expression '{0}' failed", mi != null ? mi.ItemTextExpression : "?");
                    }
                }
            }

            foreach (RunTimeMenuItem mi in engine.GetRunTimeToolMenuItems(null, 0))
            {
                // Only run-time items whose text matches a kept edit-time item get a command; for
                // example, text Report gets the id ToolMenu_Report. Every item is logged either
                // way.
                if (!string.IsNullOrEmpty(mi.Text) && registeredEditItems.ContainsKey(mi.Text))
                {
                    string cmdId = GetToolMenuCmdId(mi.Text);
                    UiCommand cmd = new UiCommand(cmdId, mi.Text, new DelegateCommand(() =>
                    {
                        // Each command invokes the run-time item of its own loop pass, which the
                        // lambda captures.
                        mi.InvokeItem(null, 0);
                    }));
                    // The enabled state is copied once here and changes only at the next update.
                    cmd.IsEnabled = mi.ItemEnabled;
                    CmdRegistry.Add(cmd);
                    CmdRegistry.AddCommandsToMenu("TOOLS_MENU", cmdId);
                }
                AppLog.Debug<string, bool>("Toolmenu: {0} (enabled:{1})", mi.Text, mi.ItemEnabled);
            }
        }

        private string GetToolMenuCmdId(string itemtext)
        {
            return string.Format("ToolMenu_{0}", itemtext);
        }
    }

}
