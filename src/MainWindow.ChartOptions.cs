/*
 * Handles the chart option controls of the main window: the EZ speed chart and the energy,
 * energy-speed and energy-force charts. Axis option combo boxes switch which measurement property
 * each series plots as its argument, save the chosen index in App.SessionSettings and refresh the
 * chart. Checkboxes show or hide the tolerance and warning lines, or call a Filter*Graph method.
 * Each Filter*Graph method unhooks the chart's collection handler, has
 * CompleteMeasurementsViewModel filter the data, resets the axis option to 1, refreshes and
 * rebinds the chart, rehooks the handler and saves the choice. UpdateSpeedChartLines and
 * UpdateEnergyChartLines place the gap lines between the lowest closed and highest not-closed
 * measurement of the selected location.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Ribbon;
using MahApps.Metro.Controls;
using MoreLinq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EZMetrology.EZAnything.Data;
using EZMetrology;
using EZMetrology.EZAnything.Data.Models;
using Audit.Data.ViewModels;
using System.Collections.Specialized;
using Audit.Data;
using System.ComponentModel;

namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        #region User Defined Events

        /// <summary>
        /// Index 0 sets every series in the speed chart to take its argument from the measurement's
        /// Location.Vehicle.Id. Any other index uses Location.Id. The index is then saved and the
        /// chart refreshed. The three handlers below follow the same pattern for their own chart
        /// and setting.
        /// </summary>
        private void ezSpeedAxisOptionComboBox_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (this.ezSpeedAxisOptionComboBox.SelectedIndex == 0)
            {
                foreach (var series in this.ezSpeedChart.Diagram.Series)
                {
                    // ArgumentDataMember is a property path read from each bound measurement, so
                    // points are placed by the vehicle id of their location.
                    series.ArgumentDataMember = "Location.Vehicle.Id";
                }
            }
            else
            {
                foreach (var series in this.ezSpeedChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Id";
                }
            }

            // Only the raw index is stored. A restored 0 means vehicle ids and any other value
            // means location ids, matching the branch above.
            App.SessionSettings.EzSpeedAxisOption = this.ezSpeedAxisOptionComboBox.SelectedIndex;

            // Rebinding the argument member alone does not redraw the points; UpdateData makes the
            // chart reread its source with the new path.
            this.ezSpeedChart.UpdateData();
        }

        /// <summary>
        /// Same as the speed axis handler, applied to ezEnergySpeedChart and saved as
        /// EZEnergySpeedAxisOption.
        /// </summary>
        private void ezEnergySpeedAxisOptionComboBox_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (this.ezEnergySpeedAxisOptionComboBox.SelectedIndex == 0)
            {
                foreach (var series in this.ezEnergySpeedChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Vehicle.Id";
                }
            }
            else
            {
                foreach (var series in this.ezEnergySpeedChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Id";
                }
            }

            App.SessionSettings.EZEnergySpeedAxisOption = this.ezEnergySpeedAxisOptionComboBox.SelectedIndex;

            this.ezEnergySpeedChart.UpdateData();
        }

        /// <summary>
        /// Same as the speed axis handler, applied to ezEnergyForceChart and saved as
        /// EZEnergyForceAxisOption.
        /// </summary>
        private void ezEnergyForceAxisOptionComboBox_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (this.ezEnergyForceAxisOptionComboBox.SelectedIndex == 0)
            {
                foreach (var series in this.ezEnergyForceChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Vehicle.Id";
                }
            }
            else
            {
                foreach (var series in this.ezEnergyForceChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Id";
                }
            }

            App.SessionSettings.EZEnergyForceAxisOption = this.ezEnergyForceAxisOptionComboBox.SelectedIndex;

            this.ezEnergyForceChart.UpdateData();
        }

        /// <summary>
        /// Same as the speed axis handler, applied to ezenergyEnergyChart and saved as
        /// EzEnergyEnergyAxisOption.
        /// </summary>
        private void ezenergyEnergyAxisOptionComboBox_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (this.ezenergyEnergyAxisOptionComboBox.SelectedIndex == 0)
            {
                foreach (var series in this.ezenergyEnergyChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Vehicle.Id";
                }
            }
            else
            {
                foreach (var series in this.ezenergyEnergyChart.Diagram.Series)
                {
                    series.ArgumentDataMember = "Location.Id";
                }
            }

            App.SessionSettings.EzEnergyEnergyAxisOption = this.ezenergyEnergyAxisOptionComboBox.SelectedIndex;

            this.ezenergyEnergyChart.UpdateData();
        }

        /// <summary>
        /// Shows all four energy tolerance and warning lines and saves the choice.
        /// UpdateEnergyChartLines later reapplies visibility from this setting and the energy unit,
        /// so in MaximumForces mode the next refresh hides them again.
        /// </summary>
        private void showEnergyToleranceLinesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.upperToleranceEnergyLine.Visible = true;
            this.upperWarningEnergyLine.Visible = true;
            this.lowerTolerenceEnergyLine.Visible = true;
            this.lowerWarningEnergyLine.Visible = true;

            App.SessionSettings.ShowEzenergyToleranceLines = true;
        }

        /// <summary>
        /// Each active-measurements checkbox handler only forwards its checked state to the
        /// matching Filter*Graph method, which also saves the setting.
        /// </summary>
        private void showEnergyActiveMeasurementsCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.FilterEnergyGraph(true);
        }

        private void showEnergyActiveMeasurementsCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.FilterEnergyGraph(false);
        }

        private void showEnergySpeedActiveMeasurementsCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.FilterEnergySpeedGraph(true);
        }

        private void showEnergySpeedActiveMeasurementsCheckbox_unchecked(object sender, RoutedEventArgs e)
        {
            this.FilterEnergySpeedGraph(false);
        }

        private void showEnergyForceActiveMeasurementsCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.FilterEnergyForceGraph(true);
        }

        private void showEnergyForceActiveMeasurementsCheckbox_unchecked(object sender, RoutedEventArgs e)
        {
            this.FilterEnergyForceGraph(false);
        }

        private void showEnergyToleranceLinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.upperToleranceEnergyLine.Visible = false;
            this.upperWarningEnergyLine.Visible = false;
            this.lowerTolerenceEnergyLine.Visible = false;
            this.lowerWarningEnergyLine.Visible = false;

            App.SessionSettings.ShowEzenergyToleranceLines = false;
        }

        /// <summary>
        /// Speed-chart counterpart of the energy tolerance checkbox. UpdateSpeedChartLines does not
        /// touch these four lines, so they follow only this checkbox.
        /// </summary>
        private void showToleranceLinesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.upperToleranceSpeedLine.Visible = true;
            this.upperWarningSpeedLine.Visible = true;
            this.lowerToleranceSpeedLine.Visible = true;
            this.lowerWarningSpeedLine.Visible = true;

            App.SessionSettings.ShowEzspeedToleranceLines = true;
        }

        private void showToleranceLinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.upperToleranceSpeedLine.Visible = false;
            this.upperWarningSpeedLine.Visible = false;
            this.lowerToleranceSpeedLine.Visible = false;
            this.lowerWarningSpeedLine.Visible = false;

            App.SessionSettings.ShowEzspeedToleranceLines = false;
        }

        /// <summary>
        /// Draws the gap between the selected location's lowest closed speed measurement and its
        /// highest measurement that is neither closed nor assumed closed. It shows the
        /// ezEnergy-named strip and lines when both exist and the gap tolerance is positive, and
        /// hides them otherwise.
        /// </summary>
        private void UpdateSpeedChartLines()
        {
            // A tolerance of zero or less, or no selected location, hides all four gap items
            // through the outer else.
            if (this.mainViewModel.LocationViewModel.SelectedLocation != null && App.SessionSettings.ActualEzSpeedGapTolerance > 0)
            {
                var activeLocation = this.mainViewModel.LocationViewModel.SelectedLocation;
                // Takes the first measurement flagged IsLowestClosed for this location and of
                // Speed type; any further flagged items are ignored.
                var lowestClosed = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.FirstOrDefault(m => m.IsLowestClosed && m.Location.Id == activeLocation.Id && m.Type == MeasurementType.Speed);
                // The gap is drawn only when the location also has at least one speed measurement
                // that is neither closed nor assumed closed.
                if (lowestClosed != null && this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.FirstOrDefault(m => !m.IsClosed && !m.IsAssumedClosed && m.Location.Id == activeLocation.Id && m.Type == MeasurementType.Speed) != null)
                {
                    var lowestClosedValue = lowestClosed.ActualValue;
                    // MoreLinq MaxBy yields every item tied for the largest ActualValue, and First
                    // takes one of them. Only its ActualValue is used, so which tied item is taken
                    // does not matter. Items flagged IsLowestClosed are excluded here.
                    var highestNotClosedValue = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.Where(m => !m.IsClosed && !m.IsAssumedClosed && !m.IsLowestClosed && m.Location.Id == activeLocation.Id && m.Type == MeasurementType.Speed).MaxBy(m => m.ActualValue).First().ActualValue;
                    var unitAbbrevation = Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
                    // A positive delta means the lowest closed value sits above the highest open
                    // one. For example, 1.50 minus 1.20 gives a delta of 0.30.
                    var delta = lowestClosedValue - highestNotClosedValue;
                    string message = string.Empty;
                    // With a tolerance of 0.50, a delta of 0.30 is below it, so the text reads
                    // 0.20 within tolerance. With a tolerance of 0.25, the same delta falls into
                    // the else branch and reads 0.05 out of tolerance. A delta exactly equal to
                    // the tolerance counts as out of tolerance.
                    if (delta < App.SessionSettings.ActualEzSpeedGapTolerance)
                    {
                        message = $"Current Gap: {delta:n2} {unitAbbrevation}" + $"({(App.SessionSettings.ActualEzSpeedGapTolerance - delta):n2} {unitAbbrevation +$" within tolerance)"} ";
                    }
                    else
                    {
                        message = $"Current Gap: {delta:n2} {unitAbbrevation + $" ({(delta - App.SessionSettings.ActualEzSpeedGapTolerance):n2} {unitAbbrevation}  out of tolerance)"}";
                    }

                    this.ezEnergylowestClosedLine.Value = lowestClosedValue;
                    this.ezEnergylowestClosedLine.Title.Content = $"Lowest Closed: {lowestClosedValue:n2} {unitAbbrevation}";
                    this.ezEnergyHighestNotClosedLine.Value = highestNotClosedValue;
                    this.ezEnergyHighestNotClosedLine.Title.Content = $"Highest Not Closed: {highestNotClosedValue:n2} {unitAbbrevation}";
                    // The strip spans from the highest open value up to the lowest closed value,
                    // shading the gap itself. If delta is negative, MinLimit ends up above
                    // MaxLimit.
                    this.ezEnergyGapToleranceStrip.MinLimit = highestNotClosedValue;
                    this.ezEnergyGapToleranceStrip.MaxLimit = lowestClosedValue;
                    // Places the message line at the midpoint of the gap; with 1.20 and 1.50 it
                    // sits at 1.20 + 0.15 = 1.35.
                    this.ezEnergyCurrentGapLine.Value = highestNotClosedValue + (delta / 2);
                    this.ezEnergyCurrentGapLine.Title.Content = message;

                    this.ezEnergyGapToleranceStrip.Visible = true;
                    this.ezEnergyCurrentGapLine.Visible = true;
                    this.ezEnergylowestClosedLine.Visible = true;
                    this.ezEnergyHighestNotClosedLine.Visible = true;
                }
                else
                {
                    // Hidden when the location lacks either a lowest closed or an open speed
                    // measurement, so stale values from a previous location are not shown.
                    this.ezEnergyGapToleranceStrip.Visible = false;
                    this.ezEnergyCurrentGapLine.Visible = false;
                    this.ezEnergylowestClosedLine.Visible = false;
                    this.ezEnergyHighestNotClosedLine.Visible = false;
                }
            }
            else
            {
                this.ezEnergyGapToleranceStrip.Visible = false;
                this.ezEnergyCurrentGapLine.Visible = false;
                this.ezEnergylowestClosedLine.Visible = false;
                this.ezEnergyHighestNotClosedLine.Visible = false;
            }
        }

        /// <summary>
        /// Energy version of the gap drawing. It uses CurrentEnergyGraphData, Energy-type
        /// measurements, EzEnergyGtBase as the tolerance and a fixed "J" unit. It then always
        /// reapplies the max-angle and tolerance line visibility, whichever gap branch ran.
        /// </summary>
        private void UpdateEnergyChartLines()
        {
            // EzEnergyGtBase serves both as the on/off switch (it must be above zero) and as the
            // tolerance the gap is compared against.
            if (this.mainViewModel.LocationViewModel.SelectedLocation != null && App.SessionSettings.EzEnergyGtBase > 0)
            {
                var activeLocation = this.mainViewModel.LocationViewModel.SelectedLocation;
                var lowestClosed = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.FirstOrDefault(m => m.IsLowestClosed && m.Location.Id == activeLocation.Id && m.Type == MeasurementType.Energy);
                if (lowestClosed != null && this.mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.FirstOrDefault(m => !m.IsClosed && !m.IsAssumedClosed && m.Location.Id == activeLocation.Id && m.Type == MeasurementType.Energy) != null)
                {
                    var lowestClosedValue = lowestClosed.ActualValue;
                    // Same selection as the speed version: the largest ActualValue among open, not
                    // assumed closed, non-lowest-closed Energy measurements of the location.
                    var highestNotClosedValue = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.Where(m => !m.IsClosed && !m.IsAssumedClosed && !m.IsLowestClosed && m.Location.Id == activeLocation.Id && m.Type == MeasurementType.Energy).MaxBy(m => m.ActualValue).First().ActualValue;
                    var delta = lowestClosedValue - highestNotClosedValue;
                    var message = string.Empty;
                    // Same rule as the speed gap. A delta strictly below EzEnergyGtBase reads as
                    // within tolerance by the difference; otherwise it reads as out of tolerance
                    // by delta minus the base.
                    if (delta < App.SessionSettings.EzEnergyGtBase)
                    {
                        message = $"Current Gap: {delta:n2} {"J"}" + $"({(App.SessionSettings.EzEnergyGtBase - delta):n2} {"J within tolerance)"} ";
                    }
                    else
                    {
                        message = $"Current Gap: {delta:n2} {"J" + $" ({(delta - App.SessionSettings.EzEnergyGtBase):n2} {"J"}  out of tolerance)"}";
                    }

                    this.energyLowestClosedLine.Value = lowestClosedValue;
                    this.energyLowestClosedLine.Title.Content = $"Lowest Closed: {lowestClosedValue:n2} {"J"}";
                    this.energyHighestNotClosedLine.Value = highestNotClosedValue;
                    this.energyHighestNotClosedLine.Title.Content = $"Highest Not Closed: {highestNotClosedValue:n2} {"J"}";
                    this.energyGapToleranceStrip.MinLimit = highestNotClosedValue;
                    this.energyGapToleranceStrip.MaxLimit = lowestClosedValue;
                    // The message line sits halfway between the two values, as on the speed chart.
                    this.energyCurrentGapLine.Value = highestNotClosedValue + (delta / 2);
                    this.energyCurrentGapLine.Title.Content = message;

                    this.energyGapToleranceStrip.Visible = true;
                    this.energyCurrentGapLine.Visible = true;
                    this.energyLowestClosedLine.Visible = true;
                    this.energyHighestNotClosedLine.Visible = true;
                }
                else
                {
                    this.energyGapToleranceStrip.Visible = false;
                    this.energyCurrentGapLine.Visible = false;
                    this.energyLowestClosedLine.Visible = false;
                    this.energyHighestNotClosedLine.Visible = false;
                }
            }
            else
            {
                this.energyGapToleranceStrip.Visible = false;
                this.energyCurrentGapLine.Visible = false;
                this.energyLowestClosedLine.Visible = false;
                this.energyHighestNotClosedLine.Visible = false;
            }

            // This runs on every energy line refresh. It sets tolerance and warning line
            // visibility from the unit setting and the saved tolerance-lines choice.
            if (App.SessionSettings.EnergyUnits == UnitsOfMeasurement.MaximumForces)
            {
                // In MaximumForces mode a single max-angle line is drawn at EzEnergyMaBase, and
                // the four tolerance and warning lines are forced off regardless of the checkbox
                // setting.
                this.maxAngleEnergyLine.Visible = true;
                this.maxAngleEnergyLine.Value = App.SessionSettings.EzEnergyMaBase;
                this.upperToleranceEnergyLine.Visible = false;
                this.upperWarningEnergyLine.Visible = false;
                this.lowerWarningEnergyLine.Visible = false;
                this.lowerTolerenceEnergyLine.Visible = false;
            }
            else
            {
                this.maxAngleEnergyLine.Visible = false;
                // In any other unit mode the four lines follow the saved
                // ShowEzenergyToleranceLines choice, so a refresh restores what the checkbox last
                // set.
                this.upperToleranceEnergyLine.Visible = App.SessionSettings.ShowEzenergyToleranceLines;
                this.upperWarningEnergyLine.Visible = App.SessionSettings.ShowEzenergyToleranceLines;
                this.lowerWarningEnergyLine.Visible = App.SessionSettings.ShowEzenergyToleranceLines;
                this.lowerTolerenceEnergyLine.Visible = App.SessionSettings.ShowEzenergyToleranceLines;
            }
        }

        private void showActiveMeasurementsCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.FilterSpeedGraph(true);
        }

        private void showActiveMeasurementsCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.FilterSpeedGraph(false);
        }

        /// <summary>
        /// The order matters. The handler is removed from the collection the property returns
        /// before filtering and added to whatever instance it returns afterwards. This keeps the
        /// handler attached to exactly one current collection even if filtering replaces it.
        /// </summary>
        private void FilterSpeedGraph(bool active)
        {
            // Unhooking first also keeps CurrentEZSpeedGraphData_CollectionChanged from running
            // for changes made while the view model filters.
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.CollectionChanged -= this.CurrentEZSpeedGraphData_CollectionChanged;
            this.mainViewModel.CompleteMeasurementsViewModel.FilterSpeedGraphMeasurements(active);
            // Forces index 1, the Location.Id branch of the axis handler, and saves the same value
            // at the end so the setting and the combo box agree.
            this.ezSpeedAxisOptionComboBox.SelectedIndex = 1;
            this.ezSpeedChart.UpdateData();
            // The gap lines read the filtered data straight from the view model, so they can be
            // recomputed before the chart is rebound.
            this.UpdateSpeedChartLines();
            // Reassigning DataSource binds the chart to the collection instance the property holds
            // after filtering.
            this.ezSpeedChart.DataSource = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData;
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.CollectionChanged += this.CurrentEZSpeedGraphData_CollectionChanged;
            // Saves the filter choice so it can be restored with the session.
            App.SessionSettings.ShowActiveDoorOnlyInGraph = active;
            App.SessionSettings.EzSpeedAxisOption = 1;
        }

        /// <summary>
        /// Energy-chart counterpart of FilterSpeedGraph: same unhook, filter, axis reset, refresh,
        /// gap-line update, rebind and rehook order, saved under the energy settings.
        /// </summary>
        private void FilterEnergyGraph(bool active)
        {
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.CollectionChanged -= this.CurrentEnergyGraphData_CollectionChanged;
            this.mainViewModel.CompleteMeasurementsViewModel.FilterEnergyGraphMeasurements(active);
            this.ezenergyEnergyAxisOptionComboBox.SelectedIndex = 1;
            this.ezenergyEnergyChart.UpdateData();
            this.UpdateEnergyChartLines();
            this.ezenergyEnergyChart.DataSource = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData;
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.CollectionChanged += this.CurrentEnergyGraphData_CollectionChanged;
            App.SessionSettings.ShowActiveDoorOnlyInEnergyGraph = active;
            App.SessionSettings.EzEnergyEnergyAxisOption = 1;
        }

        /// <summary>
        /// Same order as FilterSpeedGraph for the energy-speed chart. No gap lines are recomputed
        /// here; only the axis, data binding and setting are updated.
        /// </summary>
        private void FilterEnergySpeedGraph(bool active)
        {
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.CollectionChanged -= this.EnergySpeedGraphData_CollectionChanged;
            this.mainViewModel.CompleteMeasurementsViewModel.FilterEnergySpeedGraphMeasurements(active);
            this.ezEnergySpeedAxisOptionComboBox.SelectedIndex = 1;
            this.ezEnergySpeedChart.UpdateData();
            this.ezEnergySpeedChart.DataSource = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData;
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.CollectionChanged += this.EnergySpeedGraphData_CollectionChanged;
            App.SessionSettings.ShowActiveDoorOnlyInEnergySpeedGraph = active;
            App.SessionSettings.EZEnergySpeedAxisOption = 1;
        }

        /// <summary>
        /// Same as FilterEnergySpeedGraph, applied to the energy-force chart and its collection,
        /// handler and settings.
        /// </summary>
        private void FilterEnergyForceGraph(bool active)
        {
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.CollectionChanged -= this.EnergyForceGraphData_CollectionChanged;
            this.mainViewModel.CompleteMeasurementsViewModel.FilterEnergyForceGraphMeasurements(active);
            this.ezEnergyForceAxisOptionComboBox.SelectedIndex = 1;
            this.ezEnergyForceChart.UpdateData();
            this.ezEnergyForceChart.DataSource = this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData;
            this.mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.CollectionChanged += this.EnergyForceGraphData_CollectionChanged;
            App.SessionSettings.ShowActiveDoorOnlyInEnergyForceGraph = active;
            App.SessionSettings.EZEnergyForceAxisOption = 1;
        }

        /// <summary>
        /// Controls visibility of various items when attempting to connect to a device
        /// </summary>
        private void ToggleDeviceControls(bool state, string message = "")
        {
            // A true state is the idle layout: list enabled, progress and message hidden. False is
            // the connecting layout, where the extra top margin of 35 leaves room for the progress
            // bar and message above the list.
            this.ezDevicesListView.Margin = state ? new Thickness(0, 0, 0, 35) : new Thickness(0, 35, 0, 35);
            this.connectionProgressBar.Visibility = state ? Visibility.Collapsed : Visibility.Visible;
            this.EnableSplashScreen(!state);
            this.connectionMessageTextBlock.Visibility = state ? Visibility.Collapsed : Visibility.Visible;
            // The message is assigned even when the text block is collapsed, so calling with state
            // true and the default argument clears any earlier text.
            this.connectionMessageTextBlock.Text = message;
            this.ezDevicesListView.IsEnabled = state;
            // Disabling both the device list and the connection ribbon group while connecting
            // keeps a second connection from being started from either place.
            this.connectionRibbonGroup.IsEnabled = state;
        }

        #endregion

        private void DataReadyToDownload(object sender, PropertyChangedEventArgs e)
        {
            
        }

        
            #region DevicesViewModel.CollectionChanged Event

            /// <summary>
            /// Reacts only to added items: each Add sets a positive status message and refreshes
            /// the measurement grid. Remove, replace, move and reset notifications fall through the
            /// switch with no effect.
            /// </summary>
            private void DeviceMeasurements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        this.SetStatusText(this.PositiveColor, "Measurement Received");
                        this.measurementGrid.RefreshData();
                        break;
                }
            }
        #endregion
    }
}
