using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Interfaces;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace RENDANOR.TUI
{
    [Export]
    public partial class MainWindow : DXWindow
    {
        /// <summary>
        /// Filled by MEF after construction, so the handlers wired in the constructor must not run
        /// before composition.
        /// </summary>
        [Import] private AppSettings settings;
        [Import] private Prism.Regions.IRegionManager regionManager { get; set; }
        [Import] private ITestController testController { get; set; }
        [ImportMany(typeof(IHasWindowsFormsHost))]
        Lazy<IHasWindowsFormsHost>[] viewsWithWinFormsControls { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            DockManager.DockItemClosing += DockManager_DockItemClosing;
            DockManager.DockItemClosed += DockManager_DockItemClosed;
            DockManager.DockOperationStarting += DockManager_DockOperationStarting;
            DockManager.DockOperationCompleted += DockManager_DockOperationCompleted;
        }

        private void DockManager_DockItemClosing(object sender, ItemCancelEventArgs e)
        {
            // Closing is cancelled only when the layout is protected and the user lacks
            // "ConfigApp"; with ProtectLayout off anyone may close panels.
            if (settings.ProtectLayout && testController.UserHasPrivilege("ConfigApp", true, "DockItemClosing") == false)
                e.Cancel = true;
        }

        private void DockManager_DockItemClosed(object sender, DockItemClosedEventArgs e)
        {
            if (e.Item is LayoutPanel panel)
            {
                var content = panel.Content;
                // Closing a panel does not remove its view from the Prism region, so the view is
                // dropped here by matching it against the panel content in every region.
                foreach( var region in regionManager.Regions)
                    foreach( var view in region.Views)
                        if (view.Equals(content))
                            region.Remove(content);

            }
        }

        private void DockManager_DockOperationStarting(object sender, DockOperationStartingEventArgs e)
        {
            // Moving, floating or docking panels is blocked under the same rule as closing.
            if (settings.ProtectLayout && testController.UserHasPrivilege("ConfigApp", true, "DockItemClosing") == false)
                e.Cancel = true;

            // Hosted WinForms controls are hidden for the whole drag so they do not paint over the
            // dock overlay; DockOperationCompleted shows them again. The loop runs even when the
            // operation was just cancelled above.
            foreach (var winFormsContol in viewsWithWinFormsControls)
                winFormsContol.Value.ShowWinFormsControls(false);
        }

        private void DockManager_DockOperationCompleted(object sender, DockOperationCompletedEventArgs e)
        {
            foreach (var winFormsContol in viewsWithWinFormsControls)
                winFormsContol.Value.ShowWinFormsControls(true);
        }
    }
}
