/*
 * Refreshes the energy, average and pressure charts from the complete-measurements view model.
 * Each point's RawValue is converted into its GraphValue using the session's force or speed units.
 * The force and speed series are then bound to either time-based or angle-based data, depending on
 * the cmbcurvetime selection, and the axis title and crosshair pattern are set to match. Pressure
 * points are converted with ConvertRawPressure in both views, after which the pressure lines are
 * updated and the graph visibility is decided. The method is async void but has no await, so it
 * runs to completion on the caller's thread.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Charts;
using Audit.Data;
using Audit.Data.ViewModels;
using System.Windows.Markup;
using Audit.Converters;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Bars;
using System.Windows.Threading;
using EZMetrology.EZAnything.Data.Models;
using EZMetrology.EZAnything.Data;
using Audit.Data.Models;
//EPPLUS
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Drawing.Chart;
using DevExpress.Xpf.Editors;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;


namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        /// <summary>
        /// Call this after the unit settings, the curve mode or the loaded measurement data change,
        /// so that every series is rebound with freshly converted values.
        /// </summary>
        public async void UpdateCharts()
        {
            // Only the two average series and the pressure series are detached here; the energy
            // force and speed series are not cleared but are reassigned in whichever branch runs
            // below.
            averagedForceSeries.DataSource = null;
            averageSpeedSeries.DataSource = null;
            ezPressureChart.DataSource = null;

            GC.WaitForFullGCComplete();
            Console.WriteLine("Updating charts");
            // GraphValue is always recomputed from RawValue, which is never modified, so repeated
            // calls never compound a conversion. For example, a Force point with RawValue r always
            // ends with ConvertForceUnits(r, EnergyForceUnits). Points whose Type is neither Speed
            // nor Force keep their previous GraphValue.
            for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData.Count(); i++)/*update curves only*/
            {
                if(mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].Type == CurveType.Speed)
                {
                    mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].GraphValue = UnitConverters.ConvertSpeedUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].RawValue, App.SessionSettings.EnergySpeedUnits);
                }
                if (mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].Type == CurveType.Force)
                {
                    mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].GraphValue = UnitConverters.ConvertForceUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].RawValue, App.SessionSettings.EnergyForceUnits);
                }

            }
            // Index 0 selects the time-based curves; any other index, including -1 when nothing is
            // selected, takes the angle branch.
            if (cmbcurvetime.SelectedIndex == 0) /*Curve loaded was time based*/
            {
                    for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData.Count(); i++)
                {
                    if (mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData[i].Type == CurveType.Force)
                    {
                        mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData[i].GraphValue= UnitConverters.ConvertForceUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData[i].RawValue, App.SessionSettings.EnergyForceUnits);
                    }
                    if (mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData[i].Type == CurveType.Speed)
                    {
                        mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData[i].GraphValue = UnitConverters.ConvertSpeedUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData[i].RawValue, App.SessionSettings.EnergySpeedUnits);
                    }
                }
                // Where returns a deferred query over the same list, so the series sees the point
                // objects whose GraphValue was just updated, filtered by Type when the chart
                // enumerates it.
                energyForceSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData.Where(m => m.Type == CurveType.Force);
                energySpeedSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData.Where(m => m.Type == CurveType.Speed);
                

                //Update Averages graph data
                for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentForceAverageGraphData.Count(); i++)
                    mainViewModel.CompleteMeasurementsViewModel.CurrentForceAverageGraphData[i].GraphValue = UnitConverters.ConvertForceUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentForceAverageGraphData[i].RawValue, App.SessionSettings.EnergyForceUnits);
                // The average lists are converted without a Type check, so every entry in the
                // force list is treated as force and every entry in the speed list as speed.
                averagedForceSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAverageGraphData;
                for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData.Count(); i++)
                    mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData[i].GraphValue = UnitConverters.ConvertSpeedUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData[i].RawValue, App.SessionSettings.EnergySpeedUnits);
                averageSpeedSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData;
                
                // The crosshair pattern formats the argument with two fixed decimals and no forced
                // leading digit, so 12.345 shows as "12.35 s" and 0.5 as ".50 s".
                bottomtitle.Content = "Time(sec)";
                crosshairEnergyCurve.Pattern = "{A:#.00} s";
            }
            else
            {
                    // The angle-based points are converted again here with the same settings,
                    // giving the same values as the loop above.
                    for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData.Count(); i++)
                    {
                        if (mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].Type == CurveType.Speed)
                        {
                            mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].GraphValue = UnitConverters.ConvertSpeedUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].RawValue, App.SessionSettings.EnergySpeedUnits);
                        }
                        if (mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].Type == CurveType.Force)
                        {
                            mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].GraphValue = UnitConverters.ConvertForceUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData[i].RawValue, App.SessionSettings.EnergyForceUnits);
                        }
                }
                // In angle mode the force and speed series share one list and are split by Type,
                // as in the time branch.
                energySpeedSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData.Where(m => m.Type == CurveType.Speed);
                energyForceSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData.Where(m => m.Type == CurveType.Force);
                /*Update Averages graph data*/
                for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentForceAngleAverageGraphData.Count(); i++)
                    if (mainViewModel.CompleteMeasurementsViewModel.CurrentForceAngleAverageGraphData[i] != null)
                        mainViewModel.CompleteMeasurementsViewModel.CurrentForceAngleAverageGraphData[i].GraphValue = UnitConverters.ConvertForceUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentForceAngleAverageGraphData[i].RawValue, App.SessionSettings.EnergyForceUnits);
                averagedForceSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAngleAverageGraphData;


                for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAngleAverageGraphData.Count(); i++)
                    mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAngleAverageGraphData[i].GraphValue = UnitConverters.ConvertSpeedUnits(mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAngleAverageGraphData[i].RawValue, App.SessionSettings.EnergySpeedUnits);
                averageSpeedSeries.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAngleAverageGraphData;
                // The axis title and crosshair unit switch to degrees so the readout matches the
                // angle-based data now bound.
                bottomtitle.Content = "Angle(deg)";
                crosshairEnergyCurve.Pattern = "{A:#.00} deg";

            }

                // Pressure goes through ConvertRawPressure rather than the force or speed settings,
                // and it is refreshed in both the time and the angle view.
                for (int i = 0; i < mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.Count(); i++)
                    mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData[i].GraphValue = ConvertRawPressure(mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData[i].RawValue);
                // Pressure is rebound after the mode branch, so it is refreshed whether the chart
                // shows time or angle data.
                ezPressureChart.DataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData;
                // This runs after the pressure DataSource is set, so it works on the newly
                // converted pressure values.
                UpdatePressureLineValues();

            Console.WriteLine("updated charts");
            // Graph visibility is decided last, once every series has been given its new data
            // source.
            HideorShowGraphFromMeasurements();
        }
    }
}
