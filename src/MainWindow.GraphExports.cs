/*
 * Handles the main window's graph exports, barcode scanner toggling, dock layout reset and licence
 * key changes. The graph tab's index is cast to GraphControlTab, and that value picks which
 * measurement or chart an export uses. The Excel export sends data through mainViewModel. The PNG
 * export and the clipboard copy both switch the chart to the "Office 2013" theme with axis
 * navigation off while it is captured, then restore the "EZM" theme. On load, the licence checker
 * is started and listLicTypes is filled from its enabled features; OnKeyChanged later uses that
 * list to decide whether devices are disconnected or reconnected.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Audit.Data.ViewModels;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.Ribbon;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using EZMetrology.DRM;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using Microsoft.Win32;
using MoreLinq;
using Timer = System.Timers.Timer;

namespace Audit
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        #region Exports

        private async void exportCurrentGraphExcelButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // SelectedIndex is cast straight to the enum, so tab order in the control must match
            // the GraphControlTab value order for the right branch to run.
            var SelectedGraph = (GraphControlTab)graphTabControl.SelectedIndex;

            // The energy curve tab exports energy data and the pressure curve tab pressure data. Any
            // other tab does nothing.
            if (SelectedGraph == GraphControlTab.EZEnergyCurve)
            {
                // Only the first filtered measurement with ShowCurve set is exported, even when
                // several curves are shown; FirstOrDefault gives null when none match.
                var energyMeasurement =
                    mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.FirstOrDefault(
                        m => m.ShowCurve);
                // Both a missing measurement and one with zero energy points fall to the warning
                // below.
                if (energyMeasurement != null && energyMeasurement.GetNumberOfEnergyMeasurements() > 0)
                {
                    var dlg = new SaveFileDialog
                    {
                        Title = "Export As...",
                        Filter = "Excel File (*.xlsx)|*.xlsx"
                    };
                    // ShowDialog returns bool?, so only an explicit true (the user confirmed a
                    // file) continues; cancelling exports nothing and shows no warning.
                    if (dlg.ShowDialog() == true)
                    {
                        // Awaited, so "Export Complete" appears only after the export task has
                        // finished.
                        await mainViewModel.ExportEnergyData(false, dlg.FileName, energyMeasurement.Id);
                        // The message box is shown through the application dispatcher so it runs
                        // on the UI thread after the await.
                        Application.Current.Dispatcher.Invoke(() => DXMessageBox.Show("Export Complete"));
                    }
                }
                else
                {
                    SetStatusText(WarningColor, "No data to export");
                }
            }
            else if (SelectedGraph == GraphControlTab.EZPressureCurve)
            {
                // Unlike the energy branch, the pressure measurement must also report HasCurveData
                // before it is chosen.
                var pressureMeasurement =
                    mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.FirstOrDefault(
                        m => m.HasCurveData && m.ShowCurve);
                // A missing measurement or a zero pressure count both end in the "No data to
                // export" warning.
                if (pressureMeasurement != null && pressureMeasurement.GetNumberOfPressureMeasurements() > 0)
                {
                    var dlg = new SaveFileDialog
                    {
                        Title = "Export As...",
                        Filter = "Excel File (*.xlsx)|*.xlsx"
                    };
                    if (dlg.ShowDialog() == true)
                    {
                        await mainViewModel.ExportPressureData(false, dlg.FileName, pressureMeasurement.Id);
                        Application.Current.Dispatcher.Invoke(() => DXMessageBox.Show("Export Complete"));
                    }
                }
                else
                {
                    SetStatusText(WarningColor, "No data to export");
                }
            }
        }

        /// <summary>
        /// Maps the selected graph tab to its chart and hands it to ExportChartPNG.
        /// </summary>
        private void exportCurrentGraphPngButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            ChartControl SelectedChartTab = null;
            // Tab indices map to charts as shown. Any index not listed exports nothing and warns.
            var SelectedGraph = (GraphControlTab)graphTabControl.SelectedIndex;

            if (SelectedGraph == GraphControlTab.EZSpeedPoints)
            {
                SelectedChartTab = ezSpeedChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergyPoints)
            {
                SelectedChartTab = ezenergyEnergyChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergyCurve)
            {
                SelectedChartTab = ezenergyEnergyForceChart;
            }
            else if (SelectedGraph == GraphControlTab.EZPressureCurve)
            {
                SelectedChartTab = ezPressureChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergyForcePoint)
            {
                SelectedChartTab = ezEnergyForceChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergySpeedPoints)
            {
                SelectedChartTab = ezEnergySpeedChart;
            }

            // SelectedChartTab stays null for any tab value not matched above, which is what
            // triggers this warning.
            if (SelectedChartTab == null)
                SetStatusText(WarningColor, "No curve selected to export");
            else
                ExportChartPNG(SelectedChartTab);
        }

        /// <summary>
        /// The image goes to an in-memory PNG stream and is shown in a GraphReport print
        /// preview. Nothing is written to disk here.
        /// </summary>
        private async void ExportChartPNG(ChartControl SelectedChartTab)
        {
            // The stream is disposed only when the using block ends, after the modal preview
            // dialog returns, so it stays open while the report is built and previewed.
            using (Stream s = new MemoryStream())
            {
                var chart = SelectedChartTab;
                // The chart is captured in the "Office 2013" theme; the "EZM" theme is put back
                // once the image has been written.
                ThemeManager.SetThemeName(chart, "Office 2013");
                // Axis navigation is switched off only when the diagram is an XYDiagram2D; other
                // diagram types are captured unchanged.
                if (chart.Diagram is XYDiagram2D)
                {
                    ((XYDiagram2D) chart.Diagram).EnableAxisXNavigation = false;
                    ((XYDiagram2D) chart.Diagram).EnableAxisYNavigation = false;
                }

                // Awaiting the DispatcherOperation waits until the queued export has run, so the
                // theme and navigation are restored only after the PNG bytes are in the stream.
                await Application.Current.Dispatcher.BeginInvoke((Action) (() =>
                {
                    chart.ExportToImage(s,
                        new ImageExportOptions(System.Drawing.Imaging.ImageFormat.Png));
                }));
                ThemeManager.SetThemeName(chart, "EZM");
                if (chart.Diagram is XYDiagram2D)
                {
                    ((XYDiagram2D) chart.Diagram).EnableAxisXNavigation = true;
                    ((XYDiagram2D) chart.Diagram).EnableAxisYNavigation = true;
                }

                // An empty stream means no image was written, and then no preview is opened.
                if (s.Length > 0)
                {
                    var report = new GraphReport(s)
                    {
                        Landscape = false
                    };
                    var temporaryPrintTool = new ReportPrintTool(report);
                    // Passing false builds the report pages before the preview opens rather than
                    // in the background.
                    report.CreateDocument(false);
                    temporaryPrintTool.ShowPreviewDialog();
                }
            }
        }

        #endregion

        #region Clipboard

        /// <summary>
        /// Copies an image of the selected chart to the clipboard by rendering it into a bitmap.
        /// </summary>
        private async void exportCurrentGraphCopyButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            var SelectedChartTab = new ChartControl();
            var SelectedGraph = (GraphControlTab)graphTabControl.SelectedIndex;

            if (SelectedGraph == GraphControlTab.EZSpeedPoints)
            {
                SelectedChartTab = ezSpeedChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergyPoints)
            {
                SelectedChartTab = ezenergyEnergyChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergyCurve)
            {
                SelectedChartTab = ezenergyEnergyForceChart;
            }
            else if (SelectedGraph == GraphControlTab.EZPressureCurve)
            {
                SelectedChartTab = ezPressureChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergyForcePoint)
            {
                SelectedChartTab = ezEnergyForceChart;
            }
            else if (SelectedGraph == GraphControlTab.EZEnergySpeedPoints)
            {
                SelectedChartTab = ezEnergySpeedChart;
            }


            if (SelectedChartTab != null)
            {
                try
                {
                    // These casts are not guarded, so a diagram that is not an XYDiagram2D throws
                    // here and lands in the catch, which shows the warning.
                    ThemeManager.SetThemeName(SelectedChartTab, "Office 2013");
                    ((XYDiagram2D) SelectedChartTab.Diagram).EnableAxisXNavigation = false;
                    ((XYDiagram2D) SelectedChartTab.Diagram).EnableAxisYNavigation = false;
                    // Awaiting yields to the dispatcher for a second, letting the theme change be
                    // laid out and rendered before the chart is captured while the UI stays
                    // responsive.
                    await Task.Delay(1000);
                    var w = SelectedChartTab.ActualWidth;
                    var h = SelectedChartTab.ActualHeight;
                    // Width and height are rounded to whole pixels at 96 DPI, one pixel per
                    // device-independent unit; a chart of 640.4 by 480.6 gives a 640 by 481
                    // bitmap.
                    var bmp = new RenderTargetBitmap((int) Math.Round(w), (int) Math.Round(h), 96, 96,
                        PixelFormats.Default);
                    var dv = new DrawingVisual();

                    // Painting a VisualBrush of the chart into a rectangle at (0,0) places the
                    // chart at the bitmap's origin, whatever its position inside its parent.
                    using (var ctx = dv.RenderOpen())
                    {
                        var vb = new VisualBrush(SelectedChartTab);
                        ctx.DrawRectangle(vb, null, new Rect(new Point(), new Size(w, h)));
                    }

                    bmp.Render(dv);
                    Clipboard.SetImage(bmp);
                }
                catch
                {
                    SetStatusText(WarningColor, "Please select a graph to export");
                }
                finally
                {
                    // The theme and navigation are put back whether or not the copy succeeded.
                    ThemeManager.SetThemeName(SelectedChartTab, "EZM");
                    // Unlike the casts in the try block, the restore checks the diagram type
                    // first, so it cannot throw for other diagram types.
                    if (SelectedChartTab.Diagram is XYDiagram2D)
                    {
                        ((XYDiagram2D) SelectedChartTab.Diagram).EnableAxisXNavigation = true;
                        ((XYDiagram2D) SelectedChartTab.Diagram).EnableAxisYNavigation = true;
                    }
                }
            }
            else
            {
                SetStatusText(WarningColor, "Please select a graph to export");
            }
        }

        #endregion

        #region Commands

        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The delete command's availability comes straight from the canDelete field, so the
            // command is re-evaluated against whatever that field holds at query time.
            e.CanExecute = canDelete;
        }

        #endregion

        #region Barcode Scanning Handling
        /// <summary>
        /// By the time this runs the check item has already toggled; unchecked means disconnect,
        /// and checked (or null) means connect.
        /// </summary>
        private void connectBarcodeReaderButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            barcodeReaderButton.IsEnabled = false;
            if (barcodeReaderButton.IsChecked == false)
            {
                DisconnectBarcodeScanner();
            }
            else
            {
                ConnectBarcodeScanner();
            }

            // Connect and Disconnect are async void, so this line runs as soon as they reach their
            // first await, not after they finish.
            barcodeReaderButton.IsEnabled = true;
        }

        private async void DisconnectBarcodeScanner()
        {
            await mainViewModel.DisconnectBarcodeScanner();
        }

        private async void ConnectBarcodeScanner()
        {
            // The button updates below run after the await, so they take effect after the click
            // handler has already re-enabled the button.
            var result = await mainViewModel.ConnectBarcodeReader();

            if (result == BarcodeScannerResult.Normal)
            {
                // On a normal connection the button stays checked and is disabled.
                barcodeReaderButton.IsChecked = true;
                barcodeReaderButton.IsEnabled = false;
            }
            else if (result == BarcodeScannerResult.NotFound)
            {
                barcodeReaderButton.IsEnabled = true;
                barcodeReaderButton.IsChecked = false;
                // The first failed attempt only clears firstTry and shows nothing; each later
                // NotFound queues an alert for the user.
                if (firstTry)
                {
                    firstTry = false;
                }
                else
                {
                    AlertQueue.Enqueue(new AlertInfo
                    {
                        Title = "Motorola Scanner",
                        Caption = "No Scanners Found.",
                        ButtonOptions = MessageBoxButton.OK
                    });
                }
            }
            else if (result == BarcodeScannerResult.CouldNotConnect)
            {
                barcodeReaderButton.IsEnabled = true;
                barcodeReaderButton.IsChecked = false;
                // Same first-try rule as for NotFound: the first failure is silent and later ones
                // queue an error alert.
                if (firstTry)
                {
                    firstTry = false;
                }
                else
                {
                    AlertQueue.Enqueue(new AlertInfo
                    {
                        Title = "Motorola Scanner",
                        Caption = "An Error Occured",
                        ButtonOptions = MessageBoxButton.OK
                    });
                }
            }
        }

        #endregion

        #region Others

        private void mainWindow_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void UpdateToggleButtons()
        {
            // Runs through the dispatcher so it can be called from any thread; each open dock gets
            // its coloured glyph and each closed dock its grey one.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!ezDevicesDock.IsClosed)
                {
                    ToggleDevicesViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/Devices_Green.png"));
                }
                else
                {
                    ToggleDevicesViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/Devices_grey.png"));
                }

                if (!vehiclesDock.IsClosed)
                {
                    ToggleVehiclesViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/carbutton.png"));
                }
                else
                {
                    ToggleVehiclesViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/carbutton_grey.png"));
                }

                if (!measurementsDock.IsClosed)
                {
                    ToggleMeasurementsViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/data_green.png"));
                }
                else
                {
                    ToggleMeasurementsViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/data_grey.png"));
                }

                if (!graphDock.IsClosed)
                {
                    ToggleGraphsViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/graphs_green.png"));
                }
                else
                {
                    ToggleGraphsViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/graphs_grey.png"));
                }

                if (!ActiveVehicleDock.IsClosed)
                {
                    ToggleActiveVehicleViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/ActiveVehicle.png"));
                }
                else
                {
                    ToggleActiveVehicleViewButton.LargeGlyph =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/ActiveVehicle_grey.png"));
                }
            });
        }

        /// <summary>
        /// Restores the default grid and dock arrangement; any exception thrown during the reset is
        /// swallowed and the layout is left as far as it got.
        /// </summary>
        private void ResetLayout()
        {
            try
            {
                measurementGrid.ClearGrouping();
                // Grouping is cleared and every column is made visible again in both grids before
                // the docks are rebuilt.
                measurementGrid.Columns.ForEach(c => c.Visible = true);

                locationsGrid.ClearGrouping();
                locationsGrid.Columns.ForEach(c => c.Visible = true);

                // All five panels are closed first so they can be docked again from a known state.
                dockManager.DockController.Close(ezDevicesDock);
                dockManager.DockController.Close(vehiclesDock);
                dockManager.DockController.Close(ActiveVehicleDock);
                dockManager.DockController.Close(measurementsDock);
                dockManager.DockController.Close(graphDock);

                // Order matters: each Dock call targets a panel docked by an earlier call, so
                // ezDevicesDock must be placed before graphDock, and graphDock before the rest.
                dockManager.DockController.Dock(ezDevicesDock);
                dockManager.DockController.Dock(graphDock, ezDevicesDock, DockType.Right);
                // With the Measurements feature the row is devices, graph, vehicles, with the
                // active vehicle above and measurements below vehicles; without it, measurements
                // sit right of the graph with the active vehicle above, and vehicles stays closed.
                if (listLicTypes.Contains(AuditFeature.Measurements))
                {
                    dockManager.DockController.Dock(vehiclesDock, graphDock, DockType.Right);
                    dockManager.DockController.Dock(ActiveVehicleDock, vehiclesDock, DockType.Top);
                    dockManager.DockController.Dock(measurementsDock, vehiclesDock, DockType.Bottom);
                }
                else
                {
                    dockManager.DockController.Dock(measurementsDock, graphDock, DockType.Right);
                    dockManager.DockController.Dock(ActiveVehicleDock, measurementsDock, DockType.Top);
                }

                // After docking, graph visibility and the toggle glyphs are brought in line with
                // the new layout.
                HideorShowGraphFromMeasurements();
                UpdateToggleButtons();
            }
            catch
            {
            }
        }

        private void setDefaultLayoutButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            ResetLayout();
        }

        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            windowLoaded = true;

            // The session starts as Invalid before the key is checked, so OnKeyChanged treats any
            // later loss of the key as a change from that starting value.
            App.SessionSettings.SoftwareType = AuditFeature.Invalid;
            App.MyProductChecker.CheckKeyAtStart();
            App.MyProductChecker.OnKeyChanged += OnKeyChanged;
            App.MyProductChecker.StartContinuousCheck();

            listLicTypes.Clear();
            // EnabledFeatures holds integers that are cast to AuditFeature, and duplicates are
            // skipped so each feature appears once in listLicTypes.
            foreach (int m in App.MyProductChecker.EnabledFeatures)
            {
                var i = (AuditFeature)m;
                if (!listLicTypes.Contains(i))
                    listLicTypes.Add(i);
            }

            UpdateWindowTitle();
            UpdateSoftwareLicence();
            SetUiPrivileges();

            // A System.Timers.Timer raises Elapsed on a thread-pool thread, so CheckAlerts runs
            // off the UI thread once a second.
            alertTimer = new Timer
            {
                Interval = 1000
            };
            alertTimer.Elapsed += CheckAlerts;
            alertTimer.Start();
            UpdateToggleButtons();
        }

        private void OnKeyChanged(object sender, LicenseChangedEventArgs e)
        {
            // The session type is read before anything else here, so the alert check below
            // compares against the value held when the event arrived.
            var oldSoftwareType = App.SessionSettings.SoftwareType;
            productStatus = App.MyProductChecker.CheckProductLicense();
            // Only statuses outside this list enter the block; for any listed status only
            // UpdateSoftwareLicence at the end runs.
            if (productStatus != EzKey.EzKeyStatus.Demo && productStatus != EzKey.EzKeyStatus.Account &&
                productStatus != EzKey.EzKeyStatus.WrongHdIndex && productStatus != EzKey.EzKeyStatus.TimeExpired
                && productStatus != EzKey.EzKeyStatus.SuiteExpired && productStatus != EzKey.EzKeyStatus.EmptyKey)
            {
                // If none of the feature numbers 1, 2 or 3 is in the new set, listLicTypes is
                // reduced to Invalid alone; otherwise it is left unchanged here.
                if (!e.NewFeatures.Contains(1) && !e.NewFeatures.Contains(2) && !e.NewFeatures.Contains(3))
                {
                    listLicTypes.Clear();
                    listLicTypes.Add(AuditFeature.Invalid);
                }

                // The UI updates and device handling run on the window's dispatcher.
                Dispatcher.Invoke(() =>
                {
                    UpdateWindowTitle();

                    if (!listLicTypes.Contains(AuditFeature.Devices))
                    {
                        // The loop runs while more than one device is connected, so one device is
                        // left connected; every device it disconnects is recorded in
                        // connectedInPast.
                        while (mainViewModel.Connect.DevicesConnected.Count() > 1)
                        {
                            var device = mainViewModel.Connect.DevicesConnected.First();
                            mainViewModel.Connect.Select(device).DisconnectFromDevice(false);
                            connectedInPast.Add(device);
                        }

                        // The licence alert is queued only on a change into Invalid, when the
                        // session type was not already Invalid at the start of this handler.
                        if (listLicTypes.Contains(AuditFeature.Invalid) && oldSoftwareType != AuditFeature.Invalid)
                        {
                            AlertQueue.Enqueue(new AlertInfo
                            {
                                Title = "License Error",
                                Caption = "USB license key is no longer detected. Some features will be disabled until the key is plugged in again.",
                                ButtonOptions = MessageBoxButton.OK
                            });

                            SetUiPrivileges();
                        }

                    }
                    else
                    {
                        // When Devices is licensed, device controls are disabled while devices in
                        // connectedInPast are reconnected on a background task, then the list is
                        // cleared and the controls re-enabled on the dispatcher.
                        ToggleDeviceControls(false, "Connecting Devices... Please wait");
                        Task.Run(() =>
                        {
                            connectedInPast.ForEach(dev => mainViewModel.Connect.Select(dev).ConnectToDevice());
                            connectedInPast.Clear();
                            Dispatcher.Invoke(() =>
                            {
                                ToggleDeviceControls(true, "");
                            });
                        });
                    }
                });
            }

            UpdateSoftwareLicence();
        }
        #endregion

        public void SetDefaultEZSpeedUnit(EZUnits defaultUnits)
        {
            // Every listed unit leaves the method without doing anything; only a value outside the
            // enum throws ArgumentOutOfRangeException.
            switch (defaultUnits)
            {
                case EZUnits.FeetPerSecond:
                    break;
                case EZUnits.MetersPerSecond:
                    break;
                case EZUnits.InchesPerSecond:
                    break;
                case EZUnits.MilesPerHour:
                    break;
                case EZUnits.KiloknotsPerHour:
                    break;
                case EZUnits.Unknown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(defaultUnits), defaultUnits, null);
            }
        }
    }
}
