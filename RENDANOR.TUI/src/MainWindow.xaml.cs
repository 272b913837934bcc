/*
 * Code-behind of the MEF-exported docking shell window. The constructor hooks the dock manager
 * events; after MEF fills the imports, the command registry's key bindings are copied onto the
 * window and kept in step with later changes. When the settings protect the layout, users without
 * the ConfigApp privilege cannot close or move dock items. A closed panel's view is removed from
 * its Prism region, and views that host WinForms controls hide them for the length of a dock
 * operation.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Services.CommandService;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace RENDANOR.TUI
{
    [Export]
    public partial class MainWindow : DXWindow, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// MEF sets these imports after the constructor has run, so the dock handlers assume the
        /// window was obtained from the container.
        /// </summary>
        [Import] private AppSettings settings;
        [Import] private Prism.Regions.IRegionManager regionManager { get; set; }
        [Import] private ITestController testController { get; set; }
        [Import] private ICommandRegistry commandRegistry { get; set; }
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

        /// <summary>
        /// The window takes the key bindings of the command registry (F1, Ctrl+O, Alt+F4, F5 ...) and
        /// follows it, as commands come and go at run time (entry points).
        /// </summary>
        public void OnImportsSatisfied()
        {
            foreach (InputBinding binding in commandRegistry.InputBindings)
                InputBindings.Add(binding);
            ((INotifyCollectionChanged)commandRegistry.InputBindings).CollectionChanged += CommandRegistry_InputBindingsChanged;
        }

        /// <summary>
        /// Changes may arrive on any thread, so they are replayed synchronously on the window's
        /// dispatcher, which owns InputBindings. Reset clears every binding. OldItems or NewItems
        /// is null for actions that lack them, hence the empty arrays, and a Replace removes the
        /// old binding and then adds the new one.
        /// </summary>
        private void CommandRegistry_InputBindingsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => CommandRegistry_InputBindingsChanged(sender, e));
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
                InputBindings.Clear();
            foreach (InputBinding binding in e.OldItems ?? new InputBinding[0])
                InputBindings.Remove(binding);
            foreach (InputBinding binding in e.NewItems ?? new InputBinding[0])
                InputBindings.Add(binding);
        }

        /// <summary>
        /// Cancelling keeps the panel open; with ProtectLayout off, any user may close panels.
        /// </summary>
        private void DockManager_DockItemClosing(object sender, ItemCancelEventArgs e)
        {
            if (settings.ProtectLayout && testController.UserHasPrivilege("ConfigApp", true, "DockItemClosing") == false)
                e.Cancel = true;
        }

        private void DockManager_DockItemClosed(object sender, DockItemClosedEventArgs e)
        {
            if (e.Item is LayoutPanel panel)
            {
                var content = panel.Content;
                // Closing a panel does not remove its view from the Prism region, so the view is
                // dropped here by matching it against the panel content in every region (a copy of
                // the views is enumerated, as Remove changes the collection).
                foreach( var region in regionManager.Regions)
                    foreach( var view in region.Views.ToList())
                        if (view.Equals(content))
                            region.Remove(content);

            }
        }

        /// <summary>
        /// Uses the same privilege check as closing, so a protected layout cannot be rearranged
        /// either. Each WinForms-hosting view is hidden for the drag, and reading Value creates the
        /// view if it does not exist yet; DockOperationCompleted shows them again.
        /// </summary>
        private void DockManager_DockOperationStarting(object sender, DockOperationStartingEventArgs e)
        {
            if (settings.ProtectLayout && testController.UserHasPrivilege("ConfigApp", true, "DockItemClosing") == false)
                e.Cancel = true;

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
