/*
 * Keeps the height of each UUT grid that raises UutGrid_Loaded in step with a height slider and
 * with the stored default panel height. Each grid adds itself to UutGrids when it loads and takes
 * the current height. Moving the slider resizes every listed grid and writes the height back to
 * Settings. When the control loads, the stored height is pushed into the slider, which applies it
 * through ValueChanged if the value differs.
 */
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace RENDANOR.TUI.UutOverview
{
    /// <summary>
    /// Interaction logic for UutOverviewView.xaml
    /// </summary>
    [Export("UutOverviewView")]
    public partial class UutOverviewView : UserControl
    {
        private List<Grid> UutGrids;
        private int UutHeight = 400;

        [Import]
        private AppSettings Settings { get; set; }

        public UutOverviewView()
        {
            InitializeComponent();
            this.UutGrids = new List<Grid>();
        }

        [ImportingConstructor]
        public UutOverviewView(UutOverviewViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }

        private void UutGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid grid = sender as Grid;
            grid.Height = UutHeight;
            UutGrids.Add(grid);
        }

        private void HeightSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;
            // Convert.ToInt32 rounds to the nearest whole number with ties to even, so 400.5
            // becomes 400 and 401.5 becomes 402.
            UutHeight = Convert.ToInt32(slider.Value);
            // UutHeight is stored before this check, so grids that load later still take the new
            // height even when nothing is resized or saved now.
            if(UutGrids == null || UutGrids.Count == 0 || Settings == null)
            {
                return;
            }
            foreach (var grid in UutGrids)
            {
                grid.Height = UutHeight;
            }
            Settings.DefaultPanelHeight = UutHeight;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UutHeight = Settings.DefaultPanelHeight;
            HeightSlider.Value = UutHeight;
        }
    }
}
