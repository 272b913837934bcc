/*
 * Code-behind for a WPF grid control that exposes a collection of test executions and the column
 * and row counts of its parallel layout as dependency properties, so a parent view can bind them.
 * They are registered without metadata, so until set they hold null and 0 and run no change
 * callbacks. The base class constructor applies this class's colour overrides, a secondary
 * foreground brush from the shared colour dictionary and a transparent background, before
 * InitializeComponent builds the XAML tree.
 */
namespace RENDANOR.TUI.UserControls
{
    using RENDANOR.TUI.Models;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Media;

    public partial class UutGrid : UserControlBase
    {
        /// <summary>
        /// The registered type must accept the value passed to SetValue; assigning any other
        /// collection type throws.
        /// </summary>
        public static readonly DependencyProperty ExecutionsProperty = DependencyProperty.Register("Executions", typeof(ObservableCollection<ExecutionInfo>), typeof(UutGrid));
        /// <summary>
        /// The two layout properties are registered as int, as their CLR wrappers below are typed.
        /// </summary>
        public static readonly DependencyProperty ParallelViewNumberColumnsProperty = DependencyProperty.Register("ParallelViewNumberColumns", typeof(int), typeof(UutGrid));
        public static readonly DependencyProperty ParallelViewNumberRowsProperty = DependencyProperty.Register("ParallelViewNumberRows", typeof(int), typeof(UutGrid));

        public ObservableCollection<ExecutionInfo> Executions {
            get { return (ObservableCollection<ExecutionInfo>)GetValue(ExecutionsProperty); }
            set { SetValue(ExecutionsProperty, value); }
        }

        public int ParallelViewNumberColumns {
            get { return (int)GetValue(ParallelViewNumberColumnsProperty); }
            set { SetValue(ParallelViewNumberColumnsProperty, value); }
        }

        public int ParallelViewNumberRows {
            get { return (int)GetValue(ParallelViewNumberRowsProperty); }
            set { SetValue(ParallelViewNumberRowsProperty, value); }
        }

        internal override System.Windows.Media.SolidColorBrush DefaultForegroundBrush {
            // Each read builds a fresh dictionary through resourceDictionary and casts the entry;
            // a missing key yields null.
            get { return (SolidColorBrush)resourceDictionary["OperatorViewSecondaryForeground"]; }
        }

        internal override System.Windows.Media.SolidColorBrush DefaultBackgroundBrush {
            // Returns a new transparent brush on every read.
            get { return new SolidColorBrush(Colors.Transparent); }
        }



        public UutGrid()
        {
            this.InitializeComponent();
        }
    }



}
