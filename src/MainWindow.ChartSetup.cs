/*
 * Sets up every chart on the main window from the session settings and the view model's graph
 * collections. Four door-closing charts (speed, energy, speed/energy and energy/force) get the
 * same pairs of boolean filters, so each measurement is drawn in exactly one of the Unclosed,
 * Closed, Assumed Closed or Lowest Closed series. Before binding, the measurements in some
 * collections have their unit, force unit or radius set from the settings, and crosshair labels
 * get the matching unit abbreviation. The pressure and force/speed charts are bound next. Last,
 * the option controls are set from the settings, and collection-change handlers are attached only
 * for charts whose active-door-only option is off.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using EZMetrology.EZAnything;
using EZMetrology;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;

namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Method to create the charts
        /// </summary>
        private void SetupChart()
        {
            // EZ-Speed chart setup
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Unclosed").DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false));
            // DataFilters on one series are combined with AND by default, so with the filter above
            // a point shows as Unclosed only when both IsClosed and IsAssumedClosed are false.
            // First throws if no series has this DisplayName. Filters are appended, not replaced,
            // so running this method a second time would add a second copy of each filter.
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Unclosed").DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean", DataFilterCondition.Equal, false));
            // Closed leaves out the lowest closed point. A measurement with IsClosed true and
            // IsLowestClosed true therefore appears only in Lowest Closed, not in both series.
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Closed").DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Closed").DataFilters.Add(new DataFilter("IsLowestClosed", "Boolean", DataFilterCondition.Equal, false));
            // The IsClosed == false filter below keeps a measurement flagged both closed and
            // assumed closed out of this series. That measurement is drawn as Closed or Lowest
            // Closed instead.
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed").DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean", DataFilterCondition.Equal, true));
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed").DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false));
            // This series and Closed split the closed measurements between them, using the
            // IsLowestClosed flag.
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed").DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezSpeedChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed").DataFilters.Add(new DataFilter("IsLowestClosed", "Double", DataFilterCondition.Equal, true));
            // Only the measurements in the collection at this moment get the session speed unit.
            // Items added later are not touched by this loop.
            foreach (EZMetrology.EZAnything.Data.Models.Measurement measurement in mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData)
            {
                // The unit is set on each item before the collection is bound to the chart further
                // down.
                measurement.Unit = App.SessionSettings.SpeedUnits;
            }

            // A hovered point reads as the series name, the value, a space and the unit
            // abbreviation. For example, a Closed point with value 0.85 shows "Closed: 0.85 "
            // followed by the abbreviation.
            assumedclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
            closepointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
            lowestclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
            unclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);

            // The filters and units above are set before this binding, so the chart's first data
            // pass already uses them.
            ezSpeedChart.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData;

            // EZ-Energy chart setup
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Unclosed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false));
            // The energy chart uses the same four-way split as the speed chart. This method sets
            // no unit and no crosshair pattern for its measurements.
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Unclosed").DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean",
                    DataFilterCondition.Equal, false));
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Closed")
                .DataFilters.Add(new DataFilter("IsLowestClosed", "Boolean",
                    DataFilterCondition.Equal, false));
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed")
                .DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean",
                    DataFilterCondition.Equal, true));
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false));
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed").DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezenergyEnergyChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed")
                .DataFilters.Add(new DataFilter("IsLowestClosed", "Double",
                    DataFilterCondition.Equal, true));
            ezenergyEnergyChart.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData;

            // EZ-Energy/Force Chart setup
            ezenergyEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Force").DataFilters.Add(new DataFilter("Type", "CurveType", DataFilterCondition.Equal, CurveType.Force));
            // Force and speed curves share one collection and one chart. Each point goes to a
            // series by its CurveType Type field, so a curve of any other type shows in neither
            // series.
            ezenergyEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Speed").DataFilters.Add(new DataFilter("Type", "CurveType",
                    DataFilterCondition.Equal, CurveType.Speed));
            // This chart is bound straight to the force and speed collection, with no unit or
            // radius set on its items here.
            ezenergyEnergyForceChart.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData;

            // EZ-Speed/Energy chart setup
            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Unclosed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false)); ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Unclosed").DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean", DataFilterCondition.Equal, false));

            // The speed/energy chart uses the same four filter pairs as the speed chart, so the
            // split into series is the same.
            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Closed")
                .DataFilters.Add(new DataFilter("IsLowestClosed", "Boolean",
                    DataFilterCondition.Equal, false));

            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed")
                .DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean",
                    DataFilterCondition.Equal, true));
            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false));

            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));

            ezEnergySpeedChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed")
                .DataFilters.Add(new DataFilter("IsLowestClosed", "Double",
                    DataFilterCondition.Equal, true));

            // This loop sets both a radius and a unit on each item, and both come from the session
            // settings.
            foreach (EZMetrology.EZAnything.Data.Models.Measurement measurement in mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData)
            {
                measurement.Radius = App.SessionSettings.EzEnergyRaBase;
                measurement.Unit = App.SessionSettings.EnergySpeedUnits;
            }

            // These labels use EnergySpeedUnits, the same setting the loop above writes into each
            // measurement.
            ESassumedclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);
            ESclosepointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);
            ESlowestclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);
            ESunclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);


            // The chart is bound after its items have their radius and unit set.
            ezEnergySpeedChart.DataSource =mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData;

            // EZ-Energy/Force chart setup
            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Unclosed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false)); ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Unclosed").DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean", DataFilterCondition.Equal, false));

            // The energy/force chart also repeats the same four-way split.
            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Closed")
                .DataFilters.Add(new DataFilter("IsLowestClosed", "Boolean",
                    DataFilterCondition.Equal, false));

            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed")
                .DataFilters.Add(new DataFilter("IsAssumedClosed", "Boolean",
                    DataFilterCondition.Equal, true));
            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Assumed Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, false));

            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed")
                .DataFilters.Add(new DataFilter("IsClosed", "Boolean", DataFilterCondition.Equal, true));
            ezEnergyForceChart.Diagram.Series.First(s => s.DisplayName == "Lowest Closed").DataFilters.Add(new DataFilter("IsLowestClosed", "Double", DataFilterCondition.Equal, true));

            // This loop sets ForceUnit rather than Unit, matching the EnergyForceUnits used in the
            // labels below.
            foreach (EZMetrology.EZAnything.Data.Models.Measurement measurement in mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData)
            {
                measurement.ForceUnit = App.SessionSettings.EnergyForceUnits;
            }

            EFassumedclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);
            EFclosepointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);
            EFlowestclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);
            EFunclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);

            // The chart is bound after its force units are set.
            ezEnergyForceChart.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData;

            // Force Pressure Chart Setup
            togglePressureLinesCheckbox.IsChecked = App.SessionSettings.PressureLinesVisible;
            // Each color comes from a string kept in the session settings. A string that
            // ColorConverter cannot parse throws here, and none of the later steps run, including
            // the handler subscriptions.
            pressureSeries1ColorPicker.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(App.SessionSettings.PressureSeries1Color);
            pressureSeries2ColorPicker.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(App.SessionSettings.PressureSeries2Color);
            pressureSeries3ColorPicker.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(App.SessionSettings.PressureSeries3Color);
            pressureSeries4ColorPicker.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(App.SessionSettings.PressureSeries4Color);
            // The pressure chart is bound with no series filters added in this method.
            ezPressureChart.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData;

            // event handlers for the graphs
            if (!App.SessionSettings.ShowActiveDoorOnlyInEnergySpeedGraph) mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.CollectionChanged += CurrentEZEnergySpeedGraphData_CollectionChanged;
            // This subscription and the one above depend on their own chart's active-door setting.
            // While a setting is on, its collections change without these handlers running.
            if (!App.SessionSettings.ShowActiveDoorOnlyInEnergyForceGraph) mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.CollectionChanged += CurrentEZEnergyForceGraphData_CollectionChanged;

            // The checkbox and combo box values come back from the settings, so the controls match
            // the state used for the subscriptions above.
            showESActiveMeasurementsCheckbox.IsChecked = App.SessionSettings.ShowActiveDoorOnlyInEnergySpeedGraph;
            ezEnergySpeedAxisOptionComboBox.SelectedIndex = App.SessionSettings.EZEnergySpeedAxisOption;
            showEFActiveMeasurementsCheckbox.IsChecked = App.SessionSettings.ShowActiveDoorOnlyInEnergyForceGraph;
            ezEnergyForceAxisOptionComboBox.SelectedIndex = App.SessionSettings.EZEnergyForceAxisOption;

            // This option controls both the checkbox and whether the speed collection handler is
            // attached below.
            showActiveMeasurementsCheckbox.IsChecked = App.SessionSettings.ShowActiveDoorOnlyInGraph;

            ezSpeedAxisOptionComboBox.SelectedIndex =
                App.SessionSettings.EzSpeedAxisOption;

            showToleranceLinesCheckbox.IsChecked = App.SessionSettings.ShowEzspeedToleranceLines;
            // The speed chart follows the same rule as the energy charts: the handler is attached
            // only while the active-door-only option for this chart is off.
            if (!App.SessionSettings.ShowActiveDoorOnlyInGraph) mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.CollectionChanged += CurrentEZSpeedGraphData_CollectionChanged;

            ezenergyEnergyAxisOptionComboBox.SelectedIndex =
                App.SessionSettings.EzEnergyEnergyAxisOption;

            // This only sets the checkbox. The tolerance lines themselves are not drawn or hidden
            // in this method.
            showEnergyToleranceLinesCheckbox.IsChecked = App.SessionSettings.ShowEzenergyToleranceLines;

            showEnergyActiveMeasurementsCheckbox.IsChecked = App.SessionSettings.ShowActiveDoorOnlyInEnergyGraph;
            // This is the last of the four conditional subscriptions. Each one checks its own
            // setting, so they can differ between charts.
            if (!App.SessionSettings.ShowActiveDoorOnlyInEnergyGraph) mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.CollectionChanged += CurrentEnergyGraphData_CollectionChanged;

            // The average series get their own data sources instead of the chart's. They draw the
            // average collections, not the measurement data the chart is bound to.
            averageSpeedSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData;
            averagedForceSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAverageGraphData;
        }
    }
}
