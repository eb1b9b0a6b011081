/*
 * Handles the main window's recording and graphing actions and the pressure chart's series and
 * reference lines. A download pulls curve data for the most recent pressure or energy gauge
 * measurement. Two stored measurement IDs stop that same measurement from being graphed twice. A
 * manual recording opens a countdown dialog, and when it closes every initialized gauge session is
 * ended and the latest measurement's curve is graphed. The remaining handlers reset chart zoom,
 * drive the named countdown progress bar, and keep the pressure series, colours and peak/vacuum
 * lines in step with App.SessionSettings.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using EZMetrology.DRM;
using EZMetrology;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Audit.Data.ViewModels;


namespace Audit {
    public partial class MainWindow : DXRibbonWindow {
        /// <summary>
        /// Checks run in order: the licence must include the PressureCurve feature, some location
        /// must be active, and some pressure or energy gauge must have a session with data. Each
        /// failed check ends with its own message.
        /// </summary>
        private async void downloadDataButton_ItemClick(object sender, ItemClickEventArgs e) {
            if (listLicTypes.Contains(AuditFeature.PressureCurve) == true) {
                if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive)) {
                    // The filter keeps only gauges with an active session, of the two
                    // curve-capable types, holding at least one measurement. That last check is
                    // what makes the later Last() calls on CurSessionMeasurements safe.
                    List<EZSimpleDevice> devices = mainViewModel.Connect.Devices.Where(m => {
                        if (m.SessionActive) {
                            if ((m.Type == EZMetrology.EZAnything.Data.DeviceType.EZPressure) || (m.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy)) {
                                return m.CurSessionMeasurements.Count > 0;
                            }
                        }
                        return false;
                    }).ToList();

                    if (devices.Count > 0) {
                        // The gauge that measured most recently sorts last, and only it picks the
                        // branch. For example, a pressure gauge last read at 10:01 and an energy
                        // gauge at 10:03 send control to the energy branch.
                        devices = devices.OrderBy(m => m.CurSessionMeasurements.Last().TimeStamp).ToList();

                        // If the newest gauge's CompleteMeasurementId equals the stored ID for its
                        // type, this test fails. The EZPressure test below then fails on type, so
                        // control reaches the "already downloaded" alert.
                        if ((devices.Last().Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy) && (devices.Last().CurSessionMeasurements.Last().CompleteMeasurementId != lastenergymeasurement)) {
                            // FirstOrDefault cannot be null here, because devices.Last() is itself
                            // an active EZEnergy gauge. The mode checked is that of the first EZEnergy gauge
                            // in the sorted order. Only RecordOn, Graph and Monitor allow a
                            // download.
                            if (((devices.Where(m => ((m.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy) && m.SessionActive)).FirstOrDefault().Mode == EZMetrology.EZAnything.Data.DeviceMode.RecordOn) || (devices.Where(m => ((m.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy) && m.SessionActive)).FirstOrDefault().Mode == EZMetrology.EZAnything.Data.DeviceMode.Graph)) || (devices.Where(m => ((m.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy) && m.SessionActive)).FirstOrDefault().Mode == EZMetrology.EZAnything.Data.DeviceMode.Monitor)) {
                                DownloadData();
                                HideorShowGraphFromMeasurements();
                                // The ID is stored only after a download, so a refusal for the
                                // wrong mode leaves the measurement open for a later try.
                                lastenergymeasurement = devices.Last().CurSessionMeasurements.Last().CompleteMeasurementId;
                            } else {
                                AlertQueue.Enqueue(new AlertInfo() {
                                    Title = "Attention",
                                    Caption = "This Pressure Operation Can Not Be Performed In This Mode",
                                    ButtonOptions = MessageBoxButton.OK
                                });
                            }
                        } else if ((devices.Last().Type == EZMetrology.EZAnything.Data.DeviceType.EZPressure) && (devices.Last().CurSessionMeasurements.Last().CompleteMeasurementId != lastpressuremeasurement)) {
                            // EZPressure gauges allow a download only in RecordPressure mode. As on the
                            // EZEnergy branch, FirstOrDefault finds at least devices.Last().
                            if ((devices.Where(m => ((m.Type == EZMetrology.EZAnything.Data.DeviceType.EZPressure) && m.SessionActive)).FirstOrDefault().Mode == EZMetrology.EZAnything.Data.DeviceMode.RecordPressure)) {
                                DownloadData();
                                HideorShowGraphFromMeasurements();
                                // The EZPressure and EZEnergy gauges each keep their own last ID, so graphing
                                // one kind does not block the other.
                                lastpressuremeasurement = devices.Last().CurSessionMeasurements.Last().CompleteMeasurementId;
                            } else {
                                AlertQueue.Enqueue(new AlertInfo() {
                                    Title = "Attention",
                                    Caption = "This Pressure Operation Can Not Be Performed In This Mode",
                                    ButtonOptions = MessageBoxButton.OK
                                });
                            }
                        } else {
                            // Given the filter above, this alert is reached only when the newest
                            // measurement's ID matches the one stored for its gauge type.
                            AlertQueue.Enqueue(new AlertInfo() {
                                Title = "Attention",
                                Caption = "Graphs for this measurement have already been downloaded",
                                ButtonOptions = MessageBoxButton.OK
                            });
                        }
                    } else {
                        AlertQueue.Enqueue(new AlertInfo() {
                            Title = "Attention",
                            Caption = "No Measurements To Graph",
                            ButtonOptions = MessageBoxButton.OK
                        });
                    }
                } else {
                    // No active location reports through the status bar instead of the alert
                    // queue.
                    this.SetStatusText(WarningColor, "No active door");
                }
            } else {
                // Shown immediately through a message box rather than queued like the other
                // alerts.
                DXMessageBox.Show("Your license does not support this action.  Please contact CalvoMex if you are interested in this feature");
            }
        }
        
        /// <summary>
        /// ShowDialog blocks until the countdown window closes, so Closed must be subscribed before
        /// it is called. CountdownClosed then does the post-recording work.
        /// </summary>
        private async void recordDataButton_ItemClick(object sender, ItemClickEventArgs e) {
            if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive)) {
                IsManual = true;
                countdownWin	= new CountDownWindow(mainViewModel, this);
                countdownWin.Closed += CountdownClosed;
                countdownWin.ShowDialog();

            } else {
                // Unchecks the toggle button so it does not stay pressed when manual mode is
                // refused.
                Application.Current.Dispatcher.Invoke(() => {
                    this.SetStatusText(WarningColor, "No door active. Please select door before going into manual mode");
                    recordDataButton.IsChecked = false;
                });
            }
        }

        /// <summary>
        /// Shows the progress panel, ends sessions, graphs the newest filtered measurement if it
        /// has curve data, then redraws all charts.
        /// </summary>
        public async void CountdownClosed(object sender, EventArgs e) {
            Application.Current.Dispatcher.Invoke(() => {
                progressControl.Visibility = Visibility.Visible;
                progressTextblock.Text = "Downloading... Please Wait";
            });

            // Gauges are chosen by initialization status, not SessionActive, so every initialized
            // pressure or energy gauge has its session ended, including ones not recording.
            List<EZSimpleDevice> manDevices = mainViewModel.Connect.Devices.Where(m => (m.Type == EZMetrology.EZAnything.Data.DeviceType.EZPressure || m.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy) && m.Status == InitializationStatus.Initialized).ToList();
            foreach (EZSimpleDevice device in manDevices) {
                // SessionActive is cleared before EndSession, so the download filter no longer
                // counts this gauge.
                device.SessionActive = false;
                mainViewModel.Connect.Select(device).EndSession();
            }
            if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Count > 0) {
                // ShowCurve is first forced off. The newest measurement ends up showing a curve
                // only when it has curve data.
                mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Last().ShowCurve = false;
                if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Last().HasCurveData == true) {
                    mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Last().ShowCurve = true;
                    // Awaited, so UpdateCharts below is given the lists GraphCurves puts in place.
                    await mainViewModel.CompleteMeasurementsViewModel.GraphCurvesAsync(mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Last().Id);
                }
            }

            // Runs even when there are no filtered measurements, so the charts still refresh after
            // every countdown.
            UpdateCharts();
        }

        /// <summary>
        /// The bar starts full and counts down. With max 5 it shows "5", and after two decrementing
        /// UpdateProgress calls it shows "3". If either named control is missing, nothing changes.
        /// </summary>
        private void SetupProgess(int max) {
            Application.Current.Dispatcher.Invoke(() => {
                var pgBar = (System.Windows.Controls.ProgressBar)Application.Current.MainWindow.FindName("manualProgressBar");
                var pgText = (System.Windows.Controls.TextBlock)Application.Current.MainWindow.FindName("manualBarTextBlock");

                if (pgBar != null && pgText != null) {
                    pgBar.Maximum = max;
                    pgBar.Value = max;
                    pgText.Text = pgBar.Value.ToString();
                }
            });
        }

        /// <summary>
        /// Looks up the same named controls as SetupProgess. With decrement false it only rewrites
        /// the text from the current value. Any exception is swallowed, so a failed update leaves
        /// the bar as it was without notice.
        /// </summary>
        private void UpdateProgress(bool decrement, string text) {
            try {
                Application.Current.Dispatcher.Invoke(() => {
                    var pgBar = (System.Windows.Controls.ProgressBar)Application.Current.MainWindow.FindName("manualProgressBar");
                    var pgText = (System.Windows.Controls.TextBlock)Application.Current.MainWindow.FindName("manualBarTextBlock");
                    if (pgBar != null && pgText != null) {
                        if (decrement) {
                            pgBar.Value -= 1;
                        }
                        pgText.Text = pgBar.Value.ToString();
                    }
                });
            } catch {
            }
        }
        /// <summary>
        /// Resets both axes of the energy-force and pressure diagrams, plus the speed axis, to
        /// automatic range in one dispatcher call.
        /// </summary>
        private void ZoomOutInGraphs() {
            Application.Current.Dispatcher.Invoke(() => {
                energyForceDiagram.ActualAxisX.ActualVisualRange.SetAuto();
                energyForceDiagram.ActualAxisY.ActualVisualRange.SetAuto();

                pressureDiagram.ActualAxisX.ActualVisualRange.SetAuto();
                pressureDiagram.ActualAxisY.ActualVisualRange.SetAuto();

                speedAxis.VisualRange.SetAuto();
            });
        }
        
        /// <summary>
        /// Despite the button's name, this resets the zoom of every chart ZoomOutInGraphs covers.
        /// </summary>
        private void btnResetAngleCurveZoom_Click(object sender, RoutedEventArgs e) {
            Application.Current.Dispatcher.Invoke(() => {
                ZoomOutInGraphs();
            });
        }

        /// <summary>
        /// ZoomOutInGraphs resets the pressure axes again along with the other charts, so this
        /// button resets every chart, not just pressure.
        /// </summary>
        private void btnResetPressureCurveZoom_Click(object sender, RoutedEventArgs e) {
            pressureDiagram.ActualAxisX.ActualVisualRange.SetAuto();
            pressureDiagram.ActualAxisY.ActualVisualRange.SetAuto();
            ZoomOutInGraphs();
        }

        /// <summary>
        /// As with the pressure button, the call below also resets the pressure diagram and speed
        /// axis.
        /// </summary>
        private void btnResetForceCurveZoom_Click(object sender, RoutedEventArgs e) {
            energyForceDiagram.ActualAxisX.ActualVisualRange.SetAuto();
            energyForceDiagram.ActualAxisY.ActualVisualRange.SetAuto();
            ZoomOutInGraphs();
        }

        /// <summary>
        /// When the energy-force chart field is still null, the event does nothing. Otherwise the
        /// charts are rebuilt for the new time choice and the energy curve tab is brought forward.
        /// </summary>
        private void cmbcurvetime_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (ezenergyEnergyForceChart!=null) {
                UpdateCharts();
                Application.Current.Dispatcher.Invoke(() => {
                    graphTabControl.SelectedItem = energyCurveGraphTab;
                });
            }
        }

        #region Pressure Graph
        /// <summary>
        /// First reapplies the stored line visibility, then fills up to four peak/vacuum pairs. For
        /// readings 1.2, 3.5 and -0.8 of one gauge, the peak line sits at 3.5 and the vacuum line
        /// at -0.8. Titles read "… Peak Pressure: 3.50" plus the unit abbreviation, since n2 gives
        /// two decimals.
        /// </summary>
        private void UpdatePressureLineValues() {
            TogglePressureLines(App.SessionSettings.PressureLinesVisible);

            // Keeps the first point per device name, only for names containing "Pressure". A
            // name's order of first appearance in the graph data decides which line slot it gets.
            var pressures = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.DistinctBy(d => d.DeviceName).Where(d => d.DeviceName.Contains("Pressure")).ToList();

            var peakLines = new List<ConstantLine>() { pressurePeak1Line, pressurePeak2Line, pressurePeak3Line, pressurePeak4Line };
            var vacuumLines = new List<ConstantLine>() { pressureVacuum1Line, pressureVacuum2Line, pressureVacuum3Line, pressureVacuum4Line };

            if (pressures.Any() == true) {
                // Only four line pairs exist, so gauges past the fourth get no lines. Slots
                // without a gauge are left untouched here, and TogglePressureLines hides them.
                for (int i = 0; i < 4; i++) {
                    if (i < pressures.Count()) {
                        if (mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.Any(d => d.DeviceName == pressures[i].DeviceName) == true) {
                            // MoreLinq's MaxBy and MinBy yield every element sharing the extreme
                            // value, so First picks one of them for its GraphValue.
                            var peak = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.Where(d => d.DeviceName == pressures[i].DeviceName).MaxBy(d => d.GraphValue).First().GraphValue;
                            var vacuum = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.Where(d => d.DeviceName == pressures[i].DeviceName).MinBy(d => d.GraphValue).First().GraphValue;

                            peakLines[i].Value = peak;
                            vacuumLines[i].Value = vacuum;

                            peakLines[i].Title.Content = pressures[i].DeviceName.ToString() + " Peak Pressure: " + String.Format("{0:n2} {1}", peak, Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits));
                            vacuumLines[i].Title.Content = pressures[i].DeviceName.ToString() + " Vacuum Pressure: " + String.Format("{0:n2} {1}", vacuum, Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits));
                        } else {
                            peakLines[i].Title.Content = pressures[i].DeviceName + " Peak Pressure";
                            vacuumLines[i].Title.Content = pressures[i].DeviceName + " Vacuum Pressure";
                        }
                    }
                }
            }

            ezPressureChart.UpdateLayout();
        }

        /// <summary>
        /// Uses the same name filter and slot order as UpdatePressureLineValues, so visibility
        /// lines up with the values set there. Slots without a gauge are hidden whatever show is.
        /// </summary>
        private void TogglePressureLines(bool show) {
            var pressures = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.DistinctBy(d => d.DeviceName).Where(d => d.DeviceName.Contains("Pressure")).ToList();
            var peakLines = new List<ConstantLine>() { pressurePeak1Line, pressurePeak2Line, pressurePeak3Line, pressurePeak4Line };
            var vacuumLines = new List<ConstantLine>() { pressureVacuum1Line, pressureVacuum2Line, pressureVacuum3Line, pressureVacuum4Line };

            for (int i = 0; i < 4; i++) {
                if (i < pressures.Count()) {
                    peakLines[i].Visible = show;
                    vacuumLines[i].Visible = show;
                } else {
                    peakLines[i].Visible = false;
                    vacuumLines[i].Visible = false;
                }
            }

            ezPressureChart.UpdateLayout();

            // Saving the choice lets the next UpdatePressureLineValues call reapply it after new
            // data arrives.
            App.SessionSettings.PressureLinesVisible = show;
        }

        private void pressureSeries1ColorPicker_ColorChanged(object sender, RoutedEventArgs e)
        {
            // Color.ToString() stores the colour as an "#AARRGGBB" string; the series is drawn in it.
            App.SessionSettings.PressureSeries1Color = pressureSeries1ColorPicker.Color.ToString();
            pressureSeries1.Brush = new SolidColorBrush(pressureSeries1ColorPicker.Color);
        }

        private void pressureSeries2ColorPicker_ColorChanged(object sender, RoutedEventArgs e) {
            App.SessionSettings.PressureSeries2Color = pressureSeries2ColorPicker.Color.ToString();
            pressureSeries2.Brush = new SolidColorBrush(pressureSeries2ColorPicker.Color);
        }

        private void pressureSeries3ColorPicker_ColorChanged(object sender, RoutedEventArgs e)
        {
            App.SessionSettings.PressureSeries3Color = pressureSeries3ColorPicker.Color.ToString();
            pressureSeries3.Brush = new SolidColorBrush(pressureSeries3ColorPicker.Color);
        }

        private void pressureSeries4ColorPicker_ColorChanged(object sender, RoutedEventArgs e)
        {
            App.SessionSettings.PressureSeries4Color = pressureSeries4ColorPicker.Color.ToString();
            pressureSeries4.Brush = new SolidColorBrush(pressureSeries4ColorPicker.Color);
        }

        /// <summary>
        /// Both checkbox handlers go through TogglePressureLines, so the checkbox state is also
        /// saved to session settings.
        /// </summary>
        private void togglePressureLinesCheckbox_Checked(object sender, RoutedEventArgs e) {
            TogglePressureLines(true);
        }

        private void togglePressureLinesCheckbox_Unchecked(object sender, RoutedEventArgs e) {
            TogglePressureLines(false);
        }

        /// <summary>
        /// Only EZPressure gauges get a series. They are deduplicated by serial number and assigned to
        /// series 0–3 in order of first appearance. The chart must hold at least four series.
        /// </summary>
        public void SetPressureSeriesNames(CompleteMeasurement cm)
        {
            // Gathers one entry per EZPressure measurement, duplicates included, before
            // deduplication below.
            var pressures = new List<EZSimpleDevice>();

            foreach (Measurement m in cm.Measurements.ToList())
            {
                if (m.EZDevice_Type == DeviceType.EZPressure)
                {
                    var device = m.Device;
                    // A measurement without a linked device still gets a series. A minimal
                    // EZDevice is built from its serial and type and wrapped as an EZSimpleDevice.
                    if (device == null)
                    {
                        var tempDevice = new EZMetrology.EZAnything.Data.Models.EZDevice(m.EZDevice_Serial, m.EZDevice_Type, 0, "", null, null, null, null, null, false);
                        device = new EZSimpleDevice(ref tempDevice);
                    }

                    pressures.Add(device);
                }
            }

            // Deduplicates by serial number, keeping the first device seen for each serial, so
            // slot order follows measurement order.
            var distinctPressures = pressures.DistinctBy(m => m.SerialNumber).ToList();
            var peakLines = new List<ConstantLine>() { pressurePeak1Line, pressurePeak2Line, pressurePeak3Line, pressurePeak4Line };
            var vacuumLines = new List<ConstantLine>() { pressureVacuum1Line, pressureVacuum2Line, pressureVacuum3Line, pressureVacuum4Line };
            for (int i = 0; i < 4; i++)
            {
                if (i < distinctPressures.Count())
                {
                    ezPressureChart.Diagram.Series[i].DisplayName = distinctPressures[i].Name;
                    // The series' filter is replaced, so a slot that a later call gives to
                    // another gauge plots that gauge's data under its name.
                    ezPressureChart.Diagram.Series[i].DataFilters.Clear();
                    // The filter matches the data's DeviceName field against the device's Name. A
                    // series only plots points whose DeviceName equals that name exactly.
                    ezPressureChart.Diagram.Series[i].DataFilters.Add(new DataFilter("DeviceName", "String", DevExpress.Xpf.Charts.DataFilterCondition.Equal, distinctPressures[i].Name));
                    ezPressureChart.Diagram.Series[i].Visible = true;
                    ezPressureChart.Diagram.Series[i].ShowInLegend = true;
                    ((LineSeries2D)ezPressureChart.Diagram.Series[i]).CrosshairLabelPattern = "{S}: Pressure = {V:#.00} " + Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits) + " - Time: {A:#.00} sec";
                    peakLines[i].Title.Content = distinctPressures[i].Name + " Peak Pressure";
                    vacuumLines[i].Title.Content = distinctPressures[i].Name + " Vacuum Pressure";
                }
                else
                {
                    // Unused slots are only dropped from the legend. Their Visible flag and
                    // filters keep whatever an earlier call set.
                    ezPressureChart.Diagram.Series[i].ShowInLegend = false;
                }
            }

            // Forces a layout pass so the new names, filters and titles appear at once.
            ezPressureChart.UpdateLayout();
        }
        #endregion
    }
}
