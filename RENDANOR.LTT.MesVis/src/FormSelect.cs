/*
 * Lets the user narrow measurement data step by step: pick test containers, then DUTs, then rows
 * in a filterable measurement grid, with each choice passed to the controller, which loads and
 * displays the data. EndUpdate binds the container list, and a single container selection fills
 * the DUT list. A DUT selection repopulates the grid and restores the earlier measurement
 * selection, and the grid's selection then feeds the controller. Selection handlers are detached
 * before a data source is replaced and attached again afterwards, so rebinding does not feed
 * half-built selections to the controller. The options tab sets the averaging interval, the result
 * limit and auto-show, and saves the limit and auto-show to application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.MesVis.Properties;
using RENDANOR.Common;
using Equin.ApplicationFramework;

namespace RENDANOR.LTT.MesVis
{
    public partial class FormSelect : DockableFormBase
    {
        private bool startOrEndDateTimeIsChanging;
        private bool timeSpanIsChanging;
        /// <summary>
        /// True while a name filter is being applied, so selection changes the grid raises during
        /// re-filtering are ignored by OnMeasSelected; MeasView_ListChanged clears it.
        /// </summary>
        private bool _measSelectionDisabled;
 
        /// <summary>
        /// Filterable view over Controller.DisplayedMeasurements; the grid is bound to it, so each
        /// grid row's bound item is an ObjectView&lt;Measurement&gt; wrapper, not the Measurement
        /// itself.
        /// </summary>
        private BindingListView<Measurement> measView;
        private double timeSpan;
        private double timeUnit = 60d;

        #region Constructor

        public FormSelect(MesVisController Controller)
            : base(Controller)
        {
            InitializeComponent();
            // Raises the designer's minimum height of 39 to 400.
            this.MinimumSize = new System.Drawing.Size(380, 400);
            this.Width = 380;
            timespanLabel.Text = Properties.Resources.LABEL_TIMESPAN;
            deselectButton.Text = Properties.Resources.LABEL_DESELECT;
            measurementsLabel.Text = Properties.Resources.LABEL_MEASUREMENT;
            dutLabel.Text = Properties.Resources.LABEL_DUT;

       
            testContainerListBox.DisplayMember = "DisplayName";
            testContainerListBox.ValueMember = "DisplayName";

            dutsListBox.DisplayMember = "DisplayName";
            dutsListBox.ValueMember = "DisplayName";

            measView = new BindingListView<Measurement>(Controller.DisplayedMeasurements);
            measGrid.DataSource = measView;
            // Every column named here must exist once the grid is bound, since the Columns indexer
            // returns null for an unknown name and the property access would then throw.
            measGrid.Columns["Values"].Visible = false;
            measGrid.Columns["OriginalValues"].Visible = false;
            measGrid.Columns["OriginalCount"].Visible = false;
            measGrid.Columns["Range"].Visible = false;
            measGrid.Columns["AggregationOptions"].Visible = false;
            measGrid.Columns["CurrentFilter"].Visible = false;
            measGrid.Columns["IsReduced"].Visible = false;
            measGrid.Columns["DataIsTrimmed"].Visible = false;
            measGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            measGrid.Columns["ID"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            measGrid.Columns["ID"].Width = 50;
            measGrid.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // The pickers are bound to the controller's FromTime and ToTime, so the controller
            // must expose both properties.
            fromTimeText.DataBindings.Add("Value", Controller, "FromTime");
            toTimeText.DataBindings.Add("Value", Controller, "ToTime");

            // The order matters: timeSpanAverageText_TextChanged turns the selected index into a
            // seconds multiplier.
            timeUnitAverageCombo.DataSource = new List<string> { "second(s)", "minute(s)", "hour(s)", "day(s)", "week(s)" };

            // Setting Text raises limitResultTextBox_TextChanged only if the text differs from the
            // designer's "1000", so the next two lines push the limit and the flag to the
            // controller in every case.
            limitResultTextBox.Text = Settings.Default.ResultLimit.ToString();
            limitResultCheckBox.Checked = Settings.Default.ResultLimit > 0;
            Controller.LimitResultValue = Properties.Settings.Default.ResultLimit;
            Controller.LimitResults = limitResultCheckBox.Checked;

            // Raises autoShowCheckBox_CheckedChanged only when the stored value is true, because
            // the designer leaves the box unchecked.
            autoShowCheckBox.Checked = Settings.Default.AutoShow;

            this.MouseEnter += new EventHandler(FormSelect_MouseEnter);
            measGrid.DoubleClick += new EventHandler(MeasGrid_DoubleClick);
        }

        #endregion


        public void LockButtons()
        {
            // Flips the state instead of setting it, so calls must come in pairs to restore the
            // original state.
            showButton.Enabled = !showButton.Enabled;
        }

        #region Form Events

        public void SetFocusOnMeasurements()
        {
            if (autoShowCheckBox.Checked)
                measGrid.Focus();
        }

        private void OnShowData(object sender, EventArgs e)
        {
            Controller.Show();
        }

        private void MeasGrid_DoubleClick(object sender, EventArgs e)
        {
            Controller.Show();
        }

        public void BeginUpdate()
        {
            // Detaching before DataSource changes keeps rebinding from raising selection events
            // into the controller. The DUT handler is attached again by OnTestOrderSelected, and
            // the container handler by EndUpdate.
            Controller.ClearDisplayData();
            testContainerListBox.SelectedIndexChanged -= new EventHandler(OnTestOrderSelected);
            testContainerListBox.DataSource = null;
            dutsListBox.SelectedIndexChanged -= new EventHandler(OnDutSelected);
            dutsListBox.DataSource = Controller.DisplayedDUTs;
        }

        public void EndUpdate()
        {   
            // Removing an unattached delegate does nothing, so this prevents a double subscription
            // when EndUpdate is called without BeginUpdate.
            testContainerListBox.SelectedIndexChanged -= new EventHandler(OnTestOrderSelected);
            testContainerListBox.DataSource = Controller.DisplayedTestContainers;
            testContainerListBox.DisplayMember = "DisplayName";
            testContainerListBox.ValueMember = "DisplayName";
            // No container is preselected. The handler is attached only after this line, so the
            // reset does not raise it.
            testContainerListBox.SelectedIndex = -1;
            testContainerListBox.SelectedIndexChanged += new EventHandler(OnTestOrderSelected);
        }

        private void OnTestOrderSelected(object sender, EventArgs e)
        {
            try
            {
                Controller.SetWaitCursor("OnTestOrderSelected", true);

                Controller.SelectedTestContainers = testContainerListBox.SelectedItems.Cast<TestContainer>().ToList();

                // With several containers the DUT list is emptied and Show is disabled. With one
                // container, or none, the date range is queried and the DUT list is rebound.
                if (Controller.SelectedTestContainers.Count > 1)
                {
                    showButton.Enabled = false;
                    dutsListBox.DataSource = null;
                }
                else
                {
                    showButton.Enabled = true;

                    Controller.QueryFirstAndLastDateOfMeasurement();
                    // Mono's simple binding does not follow the controller's PropertyChanged
                    fromTimeText.DataBindings["Value"].ReadValue();
                    toTimeText.DataBindings["Value"].ReadValue();

                    dutsListBox.SelectedIndexChanged -= new EventHandler(OnDutSelected);
                    dutsListBox.DataSource = Controller.DisplayedDUTs;
                    dutsListBox.DisplayMember = "DisplayName";
                    dutsListBox.ValueMember = "DisplayName";
                    dutsListBox.SelectedIndex = -1;
                    dutsListBox.SelectedIndexChanged += new EventHandler(OnDutSelected);
                }

                // Any change of container drops the measurements that were shown and selected.
                Controller.DisplayedMeasurements.Clear();
                Controller.SelectedMeasurements.Clear();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, and the finally block always turns off the
                // wait cursor.
                Controller.AppLog.Error(ex);
            }
            finally
            {
                Controller.SetWaitCursor("OnTestOrderSelected", false);
            }
        }


        private void OnDutSelected(object sender, EventArgs e)
        {
            try
            {
                Controller.SetWaitCursor("OnDutSelected", true);

                Controller.SelectedDUTs = dutsListBox.SelectedItems.Cast<DutContainer>().ToList();

                // An empty DUT selection leaves the grid and the measurement selection untouched.
                if (Controller.SelectedDUTs.Count > 0)
                {
                    // Snapshot of the selection, restored after the grid is repopulated and
                    // cleared.
                    var tmpMeasurements = Controller.SelectedMeasurements.ToList();

                    // Detached so that repopulation and ClearSelection cannot overwrite
                    // Controller.SelectedMeasurements through OnMeasSelected.
                    measGrid.SelectionChanged -= new EventHandler(OnMeasSelected);

                    Controller.UpdateMeasurements();
                    measGrid.ClearSelection();
                    Controller.SelectedMeasurements = tmpMeasurements;

                    // The handler is still detached, so reselecting rows does not rewrite the
                    // controller list that was just restored.
                    SelectMeasurements(Controller.SelectedMeasurements);

                    measGrid.SelectionChanged += new EventHandler(OnMeasSelected);
               }
            }
            catch (Exception ex)
            {
                Controller.AppLog.Error(ex);
            }
            finally
            {
                Controller.SetWaitCursor("OnDutSelected", false);
            }
        }

        private void OnMeasSelected(object sender, EventArgs e)
        {
            if (_measSelectionDisabled)
                return;

            // Rows whose bound item is not an ObjectView<Measurement> are skipped.
            var selectedMeas = measGrid.SelectedRows.Cast<DataGridViewRow>()
                .Select(x => x.DataBoundItem as ObjectView<Measurement>)
                .Where(x => x != null)
                .Select(x => x.Object)
                .ToList();

            Controller.SelectedMeasurements = selectedMeas;
        }

        /// <summary>
        /// Matches by ID, not by reference, so measurements reloaded as new objects are still
        /// reselected. Each row is checked against the whole list.
        /// </summary>
        private void SelectMeasurements(IList<Measurement> measurements)
        {
            if (measurements.Count == 0)
                return;

            foreach (var item in measGrid.Rows)
            {
                DataGridViewRow row = item as DataGridViewRow;
                if (row == null)
                    continue;

                ObjectView<Measurement> view = row.DataBoundItem as ObjectView<Measurement>;
                if (view == null)
                    continue;

                Measurement meas = view.Object;

                if (measurements.Any(x => x.ID == meas.ID))
                {
                    row.Selected = true;
                }
            }
        }

        private void OnStartOrEndDateTimeChange(object sender, EventArgs e)
        {
        }
        
        private void OnTimeSpanChanged(object sender, EventArgs e)
        {
        }
        
        private void OnTimeUnitChanged(object sender, EventArgs e)
        {
            // Recomputes the interval from the current text using the new unit.
            timeSpanAverageText_TextChanged(sender, e);
        }

        private void OnTimeSpanKeyPress(object sender, KeyPressEventArgs e)
        {
            
        }

        private void AverageCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.BuildAverage = averageCheckBox.Checked;
            // The two inputs follow the checkbox. When the text box is disabled, the next text
            // change sets the interval to 0.
            timeSpanAverageText.Enabled = Controller.BuildAverage;
            timeUnitAverageCombo.Enabled = Controller.BuildAverage;
        }

        private void DataReductionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void ErrorBarsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }
        private void timeSpanAverageText_TextChanged(object sender, EventArgs e)
        {
            // Replacing empty text with "0" raises this handler again. The inner call sees "0" and
            // goes on without a further change.
            timeSpanAverageText.Text = timeSpanAverageText.Text.Length > 0 ? timeSpanAverageText.Text : "0";

            int unit = 1;
            // Index -1 (nothing selected) keeps the unit at seconds.
            switch (timeUnitAverageCombo.SelectedIndex)
            {
                case 0: unit = 1; break;
                case 1: unit = 60; break;
                case 2: unit = 60 * 60; break;
                case 3: unit = 60 * 60 * 24; break;
                case 4: unit = 60 * 60 * 24 * 7; break;
            }

            long spanValue;
            // Text that fails to parse, such as pasted letters or too many digits, leaves
            // GroupIntervalInMs unchanged.
            if (!long.TryParse(timeSpanAverageText.Text, out spanValue))
                return;

            // Example: 5 in minutes gives 5 × 60 × 1000 = 300000 ms. 30 weeks gives
            // 18,144,000,000, which is capped at int.MaxValue (2,147,483,647).
            Controller.GroupIntervalInMs = timeSpanAverageText.Enabled ? (int)Math.Min((double)spanValue * unit * 1000, int.MaxValue) : 0;
        }

        private void timeSpanAverageText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and control keys such as Backspace get through. Pasted text is not
            // filtered here, which is why the text handler parses with TryParse.
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void limitResultTextBox_TextChanged(object sender, EventArgs e)
        {
            int value = -1;

            // TryParse writes 0 when it fails, so non-numeric text is stored as a limit of 0. Only
            // a parsed negative number reaches the else branch, which puts back the saved value
            // and raises this handler again.
            int.TryParse(limitResultTextBox.Text, out value);

            if (value >= 0)
            {
                Controller.LimitResultValue = value;
                Properties.Settings.Default.ResultLimit = value;
                Properties.Settings.Default.Save();
            }
            else
            {
                limitResultTextBox.Text = Properties.Settings.Default.ResultLimit.ToString();
            }

            // A limit of 0 unchecks the box, which turns LimitResults off through
            // limitResultCheckBox_CheckedChanged.
            limitResultCheckBox.Checked = value > 0;  
        }

        private void limitResultCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.LimitResults = limitResultCheckBox.Checked;
        }

        private void autoShowCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.AutoShowMeasurement = autoShowCheckBox.Checked;

            Properties.Settings.Default.AutoShow = autoShowCheckBox.Checked;
            Properties.Settings.Default.Save();
        }

        private void OnFilerTextChanged(object sender, EventArgs e)
        {
            measGrid.ClearSelection();

            // One-shot subscription: the next ListChanged clears _measSelectionDisabled and
            // removes this handler.
            measView.ListChanged += new ListChangedEventHandler(MeasView_ListChanged);
            _measSelectionDisabled = true;

            // Example: "Volt*DC" becomes "volt.+dc", which matches names containing "volt", then
            // at least one character, then "dc", anywhere in the name. So "voltdc" does not match.
            // Empty text gives ".+", which matches any non-empty name.
            var values = filterText.Text.ToLowerInvariant().Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);

            string pattern = ".+";
            if (values.Count() > 0)
            {
                pattern = Regex.Escape(values.FirstOrDefault());
                for (int i = 1; i < values.Count(); i++)
                {
                    pattern = pattern + ".+" + Regex.Escape(values[i]);
                }
            }
            measView.ApplyFilter(x => Regex.Match(x.Name, pattern, RegexOptions.IgnoreCase).Success);
        }

        private void MeasView_ListChanged(object sender, ListChangedEventArgs e)
        {
            _measSelectionDisabled = false;
            measView.ListChanged -= new ListChangedEventHandler(MeasView_ListChanged);
        }

        private void OnDeselect(object sender, EventArgs e)
        {
            // Clearing the DUT selection raises OnDutSelected if it is attached. With no DUTs
            // selected, that handler only stores the empty list.
            measGrid.ClearSelection();
            Controller.DisplayedMeasurements.Clear();
            dutsListBox.ClearSelected();
            Controller.FormChart.Clear(false);
            Controller.FormDataTable.Clear();
        }

        #endregion

        private void FormSelect_MouseEnter(object sender, EventArgs e)
        {
            // Hovering over the form focuses the grid, but only while auto-show is checked.
            SetFocusOnMeasurements();
        }
    }
}
