/*
 * Presents the test sockets as a list of UUT panels and works out how many columns the overview
 * grid shows. The constructor adds a main menu entry and subscribes to socket list changes,
 * current execution changes and settings changes. Socket changes keep Executions as wrappers over
 * the controller's ExecutionInfo objects. The selected wrapper and the controller's current
 * execution follow each other in both directions. Settings changes, socket changes and the size
 * slider all end in SetParallelViewUniformGrid, which sets the orientation, slider maximum and
 * column count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Models;
using Prism.Mef.Modularity;
using Prism.Modularity;
using System.Windows.Controls;
using Prism.Regions;
using RENDANOR.TUI.Modules;
using RENDANOR.TUI.UutOverview.Properties;

namespace RENDANOR.TUI.UutOverview
{
    [Export]
    [ModuleExport(typeof(UutOverviewViewModel))]
    public class UutOverviewViewModel : ModuleBase
    {
        bool showColumnSlider = true;
        /// <summary>
        /// sliderMaxValue starts at the same floor of 10 that SetParallelViewUniformGrid applies.
        /// </summary>
        int sliderMaxValue = 10;
        int parallelViewNumberColumns;
        private Orientation uutGridOrientation;

        public UutOverviewViewModel()
        {
            Title = RENDANOR.TUI.Modules.Properties.Resources.UUTVIEW_TXT_Title;

            AddMeToMainMenu("SHOW_UUT_OVERVIEW", Title, "UutOverviewView");

            // Executions starts empty here, and sockets already in AllTestSockets are wrapped only
            // after a later Add or Reset of that collection.
            Executions = new ObservableCollection<ExecutionInfoWrapper>();

            TestController.AllTestSockets.CollectionChanged += OnTestSocketsChanged;
            TestController.CurrentExecutionInfoChanged += OnCurrentExecutionChanged;
            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppSettings.UutColumns)
                || e.PropertyName == nameof(AppSettings.VerticalUutOrientation))
            {
                // Recomputes with calledBySlider false, so a configured column count above one
                // replaces the slider-derived count.
                SetParallelViewUniformGrid(false);
            }
        }

        public override void Initialize()
        {
            // Runs the command stored under the same key that the constructor passed to
            // AddMeToMainMenu, before the base initialisation.
            CmdRegistry["SHOW_UUT_OVERVIEW"].Command.Execute(null);
            base.Initialize();
        }



        #region Class ExecutionInfoWrapper
        /// <summary>
        /// Wraps one ExecutionInfo with the visibility state that switches its panel between a tree
        /// view and the default view.
        /// </summary>
        public class ExecutionInfoWrapper : ViewModelBase
        {
            public ExecutionInfo ExecutionInfo { get; set; }


            public bool UutTreeViewIsVisible
            {
                get { return uutTreeViewIsVisible; }
                // Sets the two Visibility properties to opposite values; this setter raises no
                // change notification for itself, so bindings see the switch only through those
                // two properties.
                set
                {
                    if (uutTreeViewIsVisible != value)
                    {
                        uutTreeViewIsVisible = value;

                        if (uutTreeViewIsVisible)
                        {                            
                            this.TreeViewVisibility = Visibility.Visible;
                            this.DefaultViewVisibility = Visibility.Collapsed;
                        }
                        else
                        {                            
                            this.TreeViewVisibility = Visibility.Collapsed;
                            this.DefaultViewVisibility = Visibility.Visible;
                        }
                    }
                }
            }
            bool uutTreeViewIsVisible;


            public Visibility TreeViewVisibility
            {
                get { return treeViewVisibility; }
                set
                {
                    if (treeViewVisibility != value)
                    {
                        treeViewVisibility = value;
                        // Both names are raised, here and in DefaultViewVisibility, so a binding
                        // on either property refreshes whenever one of the pair changes.
                        this.OnPropertyChanged(nameof(TreeViewVisibility));
                        this.OnPropertyChanged(nameof(DefaultViewVisibility));
                    }
                }
            }
            Visibility treeViewVisibility = Visibility.Collapsed;


            public Visibility DefaultViewVisibility
            {
                get { return defaultViewVisibility; }
                set
                {
                    if (defaultViewVisibility != value)
                    {
                        defaultViewVisibility = value;
                        this.OnPropertyChanged(nameof(DefaultViewVisibility));
                        this.OnPropertyChanged(nameof(TreeViewVisibility));
                    }
                }
            }
            /// <summary>
            /// The default value of Visibility is Visible, so a new wrapper starts with the default
            /// view shown and the tree view collapsed, matching uutTreeViewIsVisible being false.
            /// </summary>
            private Visibility defaultViewVisibility;

            public ExecutionInfoWrapper(ExecutionInfo executionInfo)
            {
                ExecutionInfo = executionInfo;
            }
        }
        #endregion


        public int DisplaySizeSliderValue
        {
            get
            {
                // The getter reloads the field from Settings.DefaultPanelCount on every read, so
                // the setter's comparison and SetParallelViewUniformGrid use the last value read
                // or written.
                displaySizeSliderValue = Settings.DefaultPanelCount;
                return displaySizeSliderValue; 
            }
            set
            {
                if (displaySizeSliderValue != value)
                {
                    displaySizeSliderValue = value;
                    Settings.DefaultPanelCount = value;
                    OnPropertyChanged(nameof(DisplaySizeSliderValue));
                    // A slider change recomputes the grid only while the column slider is shown,
                    // and it passes calledBySlider true so the slider-derived column count is
                    // kept.
                    if (ShowColumnSlider)
                    {
                        SetParallelViewUniformGrid(true);
                    }
                }
            }
        }
        int displaySizeSliderValue;

        public ObservableCollection<ExecutionInfoWrapper> Executions { get; set; }
        
        public ExecutionInfoWrapper SelectedUut
        {
            get
            {
                return selectedUut;
            }
            set
            {
                ChangePropertyValue(nameof(SelectedUut), ref selectedUut, ref value);

                // A null selection leaves the controller's current execution unchanged.
                if (value != null)
                {
                    TestController.SetCurrentExecution(value.ExecutionInfo.ExecutionId);
                }
            }
        }
        ExecutionInfoWrapper selectedUut;


        public int ParallelViewNumberColumns
        {
            get
            {
                return parallelViewNumberColumns;
            }
            set
            {
                ChangePropertyValue(nameof(ParallelViewNumberColumns), ref parallelViewNumberColumns, ref value);
            }
        }

        public Orientation UutGridOrientation
        {
            get
            {
                return uutGridOrientation;
            }
            set
            {
                ChangePropertyValue(nameof(UutGridOrientation), ref uutGridOrientation, ref value);
            }
        }

        public bool ShowColumnSlider
        {
            get
            {
                return showColumnSlider;
            }
            set
            {
                ChangePropertyValue(nameof(ShowColumnSlider), ref showColumnSlider, ref value);
            }
        }

        public int SliderMaxValue
        {
            get
            {
                return sliderMaxValue;
            }
            set
            {
                ChangePropertyValue(nameof(SliderMaxValue), ref sliderMaxValue, ref value);
            }
        }


        void OnCurrentExecutionChanged(object sender, ExecutionInfoChangedEventArgs e)
        {
            // Finds the wrapper whose ExecutionInfo equals the new one by ==; when none matches,
            // the selection becomes null.
            SelectedUut = Executions.Where(x => x.ExecutionInfo == e.ExecInfo).FirstOrDefault();
        }

        void OnTestSocketsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Each added ExecutionInfo gets a new wrapper appended at the end,
                        // whatever index the event reports.
                        foreach (ExecutionInfo newItem in e.NewItems)
                        {
                            Executions.Add(new ExecutionInfoWrapper(newItem));
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (ExecutionInfo oldItem in e.OldItems)
                        {
                            // Only the first wrapper matching by == is removed, and an item with
                            // no wrapper is skipped.
                            var uut = Executions.Where(x => x.ExecutionInfo == oldItem).FirstOrDefault();
                            if (uut != null)
                            {
                                Executions.Remove(uut);
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        // A Reset (e.g. the list cleared on project load) carries no items, so the
                        // wrappers are rebuilt from the sockets still listed.
                        Executions.Clear();
                        foreach (ExecutionInfo item in TestController.AllTestSockets)
                            Executions.Add(new ExecutionInfoWrapper(item));
                        break;
                    }
            }
            // Runs for every action, including Move and Replace, which add or remove no
            // wrappers here.
            SetParallelViewUniformGrid(false);
        }

        private void SetParallelViewUniformGrid(bool calledBySlider)
        {
            UutGridOrientation = Settings.VerticalUutOrientation ? Orientation.Vertical : Orientation.Horizontal;
            // modNumColumns is the configured column count capped at the number of executions, so
            // 4 configured columns with 2 executions gives 2.
            int modNumColumns = Settings.UutColumns;
            if (this.Executions.Count < modNumColumns)
                modNumColumns = this.Executions.Count;
            // Here SliderMaxValue is set to at least 10, and grows to modNumColumns above that.
            if (modNumColumns > 10)
                SliderMaxValue = modNumColumns;
            else
                SliderMaxValue = 10;
            // The slider runs inverted, so a larger displaySizeSliderValue gives fewer columns: a
            // maximum of 10 and a value of 3 give 10 + 1 - 3 = 8. The backing field is read, not
            // the property, so it holds whatever value was last read or written there.
            ParallelViewNumberColumns = (this.SliderMaxValue) + 1 - displaySizeSliderValue;
            // Calls that do not come from the slider replace this with modNumColumns when it is
            // above one, so 4 configured columns with 6 executions give 4. With one or zero
            // columns or executions, the slider-derived count stays.
            if ((modNumColumns > 1) && (!calledBySlider))
                ParallelViewNumberColumns = modNumColumns;
        }
    }
}
