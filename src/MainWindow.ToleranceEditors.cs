/*
 * Keeps each device's alarm limits in step with the tolerance and warning editors, and runs a few
 * other main-window handlers. When an energy or speed editor loses focus, its handler range-checks
 * the value, stores it in App.SessionSettings and sends it to every initialized device of the
 * matching type. For each such device it calls a Set… method and then a Send… method on
 * mainViewModel.Connect.Select(device), showing the splash screen for a 500 ms pause. The handlers
 * also drain AlertQueue into message boxes on a timer, rebuild the bottom-left ribbon of device
 * icons every five seconds, and handle updater launch, device deletion and the results-list
 * toggles.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Core;

using EZMetrology.EZAnything.Data;
using EZMetrology;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Audit.Converters;
using EZMetrology.UI.Windows;

using Timer = System.Timers.Timer;
using Icon = System.Drawing.Icon;
using MoreLinq;
using DevExpress.Xpf.Charts;
using DevExpress.XtraPrinting;
using EZMetrology.EZAnything;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Grid;
using System.Data;
using DevExpress.Xpf.Docking.Base;
using System.Windows.Media;
using System.Threading;
using System.ComponentModel;
using DevExpress.Xpf.Bars;
using Audit.Data;

namespace Audit
{
    public partial class MainWindow
    {
        #region Editor LostFocus: Energy Tolerance/Warning

        /// <summary>
        /// Reads the value from App.SessionSettings rather than from the editor, so the clamp and
        /// the upload both work on whatever the setting already holds when focus leaves the editor.
        /// </summary>
        private async void ezenergyUpperToleranceEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = App.SessionSettings.EzEnergyUtBase;
            // Keeps the energy upper tolerance within 0 to 99.99. For example, 120 becomes 99.99
            // and -5 becomes 0, and the editor and the setting are both rewritten so they stay in
            // agreement.
            if (val > 99.99) // greater than the allowed tolerance
            {
                val = 99.99;
                ezenergyUpperToleranceEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyUtBase = val;
            }
            else if (val < 0)
            {
                val = 0;
                ezenergyUpperToleranceEditor.Value = 0;
                App.SessionSettings.EzEnergyUtBase = val;
            }

            // Devices are handled one after another, so with three initialized energy devices the
            // upload takes at least 1.5 seconds.
            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                // Only devices that are Initialized and of type EZEnergy receive the value. Speed,
                // pressure and uninitialized devices are skipped.
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZEnergy)
                {
                    // The value is set on the selected device before SendUpperTolerance is called,
                    // so the send carries the new limit. Reversing the two calls would transmit
                    // the old value.
                    mainViewModel.Connect.Select(device).SetUpperTolerance(App.SessionSettings.EzEnergyUtBase);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendUpperTolerance();
                    // Because the handler is async void, this await returns control to the UI
                    // thread, so other events can run while the splash screen is up. The next
                    // device starts only after the 500 ms pause.
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // Runs only after every device has been updated, then moves the chart's upper
            // tolerance line to the stored value.
            SetFocusedElement();
            upperToleranceEnergyLine.Value = App.SessionSettings.EzEnergyUtBase;
        }

        /// <summary>
        /// Same flow as the upper tolerance handler, but it writes the upper warning, sends it with
        /// SendTolerances(false), and trims the value before sending.
        /// </summary>
        private async void ezenergyUpperWarningEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = App.SessionSettings.EzEnergyUwBase;
            if (val > 99.99) // greater than the allowed tolerance
            {
                val = 99.99;
                ezenergyUpperWarningToleranceEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyUwBase = val;
            }
            else if (val < 0)
            {
                val = 0;
                ezenergyUpperWarningToleranceEditor.Value = 0;
                App.SessionSettings.EzEnergyUwBase = val;
            }
            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZEnergy)
                {
                    var alertVal = App.SessionSettings.EzEnergyUwBase;
                    // A value with a fractional part is cut, not rounded, to two decimals. For
                    // example, 12.3456 becomes Truncate(1234.56) / 100 = 12.34, while a whole
                    // number such as 12 is sent unchanged. The stored setting and the chart line
                    // keep the untrimmed value.
                    if (alertVal % 1 > 0)
                    {
                        alertVal = Math.Truncate(alertVal * 100) / 100;
                    }
                    mainViewModel.Connect.Select(device).SetUpperWarning(alertVal);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            SetFocusedElement();
            upperWarningEnergyLine.Value = App.SessionSettings.EzEnergyUwBase;
        }

        /// <summary>
        /// Lower warning flow: clamp to 0 to 99.99, call SetLowerWarning, then call
        /// SendTolerances(false). No two-decimal trimming happens here, so the full stored value is
        /// sent.
        /// </summary>
        private async void ezenergyLowerWarningEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = App.SessionSettings.EzEnergyLwBase;
            if (val > 99.99) // greater than the allowed tolerance
            {
                val = 99.99;
                ezenergyLowerWarningToleranceEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyLwBase = val;
            }
            else if (val < 0)
            {
                val = 0;
                ezenergyLowerWarningToleranceEditor.Value = 0;
                App.SessionSettings.EzEnergyLwBase = val;
            }

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZEnergy)
                {
                    mainViewModel.Connect.Select(device).SetLowerWarning(App.SessionSettings.EzEnergyLwBase);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            SetFocusedElement();
            lowerWarningEnergyLine.Value = App.SessionSettings.EzEnergyLwBase;
        }

        /// <summary>
        /// Lower tolerance flow: clamp to 0 to 99.99, call SetLowerTolerance, then call
        /// SendTolerances(false) for each initialized energy device.
        /// </summary>
        private async void ezenergyLowerToleranceEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = App.SessionSettings.EzEnergyLtBase;
            if (val > 99.99) // greater than the allowed tolerance
            {
                val = 99.99;
                ezenergyLowerToleranceEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyLtBase = val;
            }
            else if (val < 0)
            {
                val = 0;
                ezenergyLowerToleranceEditor.Value = 0;
                App.SessionSettings.EzEnergyLtBase = val;
            }

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZEnergy)
                {
                    mainViewModel.Connect.Select(device).SetLowerTolerance(App.SessionSettings.EzEnergyLtBase);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // e.Handled is set only after all the awaited device uploads, so it takes effect after
            // the event has already returned to its caller at the first await.
            e.Handled = true;
            SetFocusedElement();
            lowerTolerenceEnergyLine.Value = App.SessionSettings.EzEnergyLtBase;
        }

        /// <summary>
        /// The gap tolerance is sent with its own SendGapTolerance call. Unlike the other energy
        /// handlers, this one has no chart line to update afterwards.
        /// </summary>
        private async void ezenergyGapToleranceEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = App.SessionSettings.EzEnergyGtBase;
            if (val > 99.99) // greater than the allowed tolerance
            {
                val = 99.99;
                ezenergyGapToleranceEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyGtBase = val;
            }
            else if (val < 0)
            {
                val = 0;
                ezenergyGapToleranceEditor.Value = 0;
                App.SessionSettings.EzEnergyGtBase = val;
            }

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZEnergy)
                {
                    mainViewModel.Connect.Select(device).SetGapTolerance(App.SessionSettings.EzEnergyGtBase);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendGapTolerance();
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // Restores focus after the uploads; no chart line is adjusted for the gap value.
            SetFocusedElement();
        }

        #endregion

        #region Editor LostFocus: Speed Tolerance/Warning

        /// <summary>
        /// Speed limits are read from the editor, not from the settings. The four bounds are then
        /// given to HandleUpperToleranceInput, after which the results are stored and sent in base
        /// units.
        /// </summary>
        private async void ezspeedUpperToleranceEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unlike the other speed handlers, this one does not clamp negative values before
            // calling the helper.
            var upperTolerance = (double)ezspeedUpperToleranceEditor.Value;
            double upperTolleranceBase = App.SessionSettings.ActualEzSpeedUpperTolerance;
            double upperWarningBase = App.SessionSettings.ActualEzSpeedUpperWarning;
            double lowerWarningBase = App.SessionSettings.ActualEzSpeedLowerWarning;
            double lowerTolleranceBase = App.SessionSettings.ActualEzSpeedLowerTolerance;
            
            // The entered value and all four bounds are passed by ref, so the helper can change
            // any of them. Every one of the five values is written back below, not just the edited
            // one.
            HandleUpperToleranceInput(ref upperTolerance, ref upperTolleranceBase, ref upperWarningBase, ref lowerWarningBase, ref lowerTolleranceBase);

            // Writes the possibly adjusted entry back to the editor so the displayed value matches
            // what is stored.
            ezspeedUpperToleranceEditor.Value = (decimal)upperTolerance;
            App.SessionSettings.ActualEzSpeedUpperTolerance = upperTolleranceBase;
            App.SessionSettings.ActualEzSpeedUpperWarning = upperWarningBase;
            App.SessionSettings.ActualEzSpeedLowerWarning = lowerWarningBase;
            App.SessionSettings.ActualEzSpeedLowerTolerance = lowerTolleranceBase;

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZSpeed)
                {
                    // The stored setting is in the user's display units. The device copy is first
                    // trimmed to two decimals, for example 55.678 becomes 55.67, and then
                    // converted to base units with SpeedUnitsToBase using the current SpeedUnits.
                    var alertVal = App.SessionSettings.ActualEzSpeedUpperTolerance;
                    if (alertVal % 1 > 0)
                    {
                        alertVal = Math.Truncate(alertVal * 100) / 100;
                    }
                    // The conversion has to follow the trimming; doing it first would trim the
                    // base-unit number instead of the displayed one.
                    alertVal = UnitConverters.SpeedUnitsToBase(alertVal, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperTolerance(alertVal);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendUpperTolerance();
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // The chart line uses the stored display-unit value, not the converted one sent to the
            // device.
            upperToleranceSpeedLine.Value = (decimal)App.SessionSettings.ActualEzSpeedUpperTolerance;
        }

        /// <summary>
        /// Upper warning flow for speed devices: clamp negatives to 0, let HandleUpperWarningInput
        /// adjust the bounds, store all four, then trim, convert and send with
        /// SendTolerances(false).
        /// </summary>
        private async void ezspeedUpperWarningEditor_LostFocus(object sender, RoutedEventArgs e)
        {            
            var newValue = (double)ezspeedUpperWarningToleranceEditor.Value;
            // Only negative entries are clamped here, because speed values have no fixed upper
            // cap.
            if (newValue < 0)
            {
                newValue = 0;
                ezspeedUpperWarningToleranceEditor.Value = 0;
            }
            
            double upperTolleranceBase = App.SessionSettings.ActualEzSpeedUpperTolerance;
            double upperWarningBase = App.SessionSettings.ActualEzSpeedUpperWarning;
            double lowerWarningBase = App.SessionSettings.ActualEzSpeedLowerWarning;
            double lowerTolleranceBase = App.SessionSettings.ActualEzSpeedLowerTolerance;

            // Any change the helper makes to the other three bounds is stored too, so one edit can
            // move several limits at once.
            HandleUpperWarningInput(ref newValue, ref upperTolleranceBase, ref upperWarningBase, ref lowerWarningBase, ref lowerTolleranceBase);

            ezspeedUpperWarningToleranceEditor.Value = (decimal)newValue;
            App.SessionSettings.ActualEzSpeedUpperTolerance = upperTolleranceBase;
            App.SessionSettings.ActualEzSpeedUpperWarning = upperWarningBase;
            App.SessionSettings.ActualEzSpeedLowerWarning = lowerWarningBase;
            App.SessionSettings.ActualEzSpeedLowerTolerance = lowerTolleranceBase;

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZSpeed)
                {
                    var alertVal = App.SessionSettings.ActualEzSpeedUpperWarning;
                    if (alertVal % 1 > 0)
                    {
                        alertVal = Math.Truncate(alertVal * 100) / 100;
                    }
                    // The device always receives base units, whatever SpeedUnits the user has
                    // selected.
                    alertVal = UnitConverters.SpeedUnitsToBase(alertVal, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperWarning(alertVal);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // The chart's upper warning line follows the stored value.
            upperWarningSpeedLine.Value = (decimal)App.SessionSettings.ActualEzSpeedUpperWarning;
        }

        /// <summary>
        /// Lower warning flow for speed devices. It mirrors the upper warning handler but uses
        /// HandleLowerWarningInput and SetLowerWarning.
        /// </summary>
        private async void ezspeedLowerWarningEditor_LostFocus(object sender, RoutedEventArgs e)
        {            
            var newValue = (double)ezspeedLowerWarningToleranceEditor.Value;
            if (newValue < 0)
            {
                newValue = 0;
                ezspeedLowerWarningToleranceEditor.Value = 0;
            }
            
            double upperTolleranceBase = App.SessionSettings.ActualEzSpeedUpperTolerance;
            double upperWarningBase = App.SessionSettings.ActualEzSpeedUpperWarning;
            double lowerWarningBase = App.SessionSettings.ActualEzSpeedLowerWarning;
            double lowerTolleranceBase = App.SessionSettings.ActualEzSpeedLowerTolerance;

            // The entry is already non-negative when passed in, and the helper may still adjust it
            // or any of the other bounds.
            HandleLowerWarningInput(ref newValue, ref upperTolleranceBase, ref upperWarningBase, ref lowerWarningBase, ref lowerTolleranceBase);

            ezspeedLowerWarningToleranceEditor.Value = (decimal)newValue;
            App.SessionSettings.ActualEzSpeedUpperTolerance = upperTolleranceBase;
            App.SessionSettings.ActualEzSpeedUpperWarning = upperWarningBase;
            App.SessionSettings.ActualEzSpeedLowerWarning = lowerWarningBase;
            App.SessionSettings.ActualEzSpeedLowerTolerance = lowerTolleranceBase;

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZSpeed)
                {
                    var alertVal = App.SessionSettings.ActualEzSpeedLowerWarning;
                    if (alertVal % 1 > 0)
                    {
                        alertVal = Math.Truncate(alertVal * 100) / 100;
                    }
                    alertVal = UnitConverters.SpeedUnitsToBase(alertVal, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerWarning(alertVal);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // The chart line is updated only after every matching device has received the new
            // limit.
            lowerWarningSpeedLine.Value = (decimal)App.SessionSettings.ActualEzSpeedLowerWarning;
        }

        /// <summary>
        /// Lower tolerance flow for speed devices. Unlike the other speed handlers, it moves the
        /// chart line before uploading to the devices.
        /// </summary>
        private async void ezspeedLowerToleranceEditor_LostFocus(object sender, RoutedEventArgs e)
        {            
            var newValue = (double)ezspeedLowerToleranceEditor.Value;

            if (newValue < 0)
            {
                newValue = 0;
                ezspeedLowerToleranceEditor.Value = 0;
            }
            
            double upperTolleranceBase = App.SessionSettings.ActualEzSpeedUpperTolerance;
            double upperWarningBase = App.SessionSettings.ActualEzSpeedUpperWarning;
            double lowerWarningBase = App.SessionSettings.ActualEzSpeedLowerWarning;
            double lowerTolleranceBase = App.SessionSettings.ActualEzSpeedLowerTolerance;

            // HandleLowerToleranceInput may rewrite the entry and the other bounds through its ref
            // arguments. All of them are stored below.
            HandleLowerToleranceInput(ref newValue, ref upperTolleranceBase, ref upperWarningBase, ref lowerWarningBase, ref lowerTolleranceBase);

            ezspeedLowerToleranceEditor.Value = (decimal)newValue;
            App.SessionSettings.ActualEzSpeedUpperTolerance = upperTolleranceBase;
            App.SessionSettings.ActualEzSpeedUpperWarning = upperWarningBase;
            App.SessionSettings.ActualEzSpeedLowerWarning = lowerWarningBase;
            App.SessionSettings.ActualEzSpeedLowerTolerance = lowerTolleranceBase;

            // Updated before the device loop, so the chart shows the new limit while the splash
            // screen is up.
            lowerToleranceSpeedLine.Value = (decimal)App.SessionSettings.ActualEzSpeedLowerTolerance;
            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZSpeed)
                {
                    // The value is trimmed to two decimals and converted to base units before
                    // SetLowerTolerance and SendTolerances(false).
                    var alertVal = App.SessionSettings.ActualEzSpeedLowerTolerance;
                    if (alertVal % 1 > 0)
                    {
                        alertVal = Math.Truncate(alertVal * 100) / 100;
                    }
                    alertVal = UnitConverters.SpeedUnitsToBase(alertVal, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerTolerance(alertVal);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
        }

        /// <summary>
        /// The gap tolerance is written straight into the settings from the editor with no
        /// cross-check against the other bounds. Only negatives are corrected, and they become 0.
        /// </summary>
        private async void ezspeedGapToleranceEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            App.SessionSettings.ActualEzSpeedGapTolerance = (double)ezspeedGapToleranceEditor.Value;
            if (App.SessionSettings.ActualEzSpeedGapTolerance < 0)
            {
                ezspeedGapToleranceEditor.Value = 0;
                App.SessionSettings.ActualEzSpeedGapTolerance = 0;
            }
            // The chart lines are redrawn before the devices are contacted, so the display
            // reflects the new gap even during the uploads.
            UpdateSpeedChartLines();

            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == DeviceType.EZSpeed)
                {
                    var alertVal = App.SessionSettings.ActualEzSpeedGapTolerance;
                    if (alertVal % 1 > 0)
                    {
                        alertVal = Math.Truncate(alertVal * 100) / 100;
                    }

                    // The device receives the trimmed value converted to base units through
                    // SetGapTolerance and SendGapTolerance.
                    alertVal = UnitConverters.SpeedUnitsToBase(alertVal, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetGapTolerance(alertVal);
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).SendGapTolerance();
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
        }

        #endregion

        #region Row Definition/Number Handlers

        /// <summary>
        /// Toggles one row of a Grid. The TextBlock that was clicked must sit in a Border whose
        /// parent is that Grid. Every non-Border child of the Grid has its visibility flipped, and
        /// every Border's TextBlock has its cursor flipped.
        /// </summary>
        private void RowDefinition_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var text = (TextBlock)sender;
            // This is an exact type match: a TextBlock whose parent is a Border subclass, or is
            // not a Border at all, leaves the row unchanged.
            if (text.Parent.GetType() == typeof(Border))
            {
                Grid grid = (Grid)((Border)text.Parent).Parent;
                foreach (var item in grid.Children)
                {
                    try
                    {

                        if (item.GetType() != typeof(Border))
                        {
                            // its an image object
                            UIElement temp = (UIElement)item;
                            // A collapsed element whose Opacity is exactly 0.98 is never shown by
                            // this toggle. Any visible element is collapsed whatever its opacity.
                            if (temp.Visibility == Visibility.Collapsed && temp.Opacity != .98)
                            {
                                temp.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                temp.Visibility = Visibility.Collapsed;
                            }

                        }
                        else
                        {
                            // its a border object
                            TextBlock textBlock = (TextBlock)((Border)item).Child;

                            // Switches the cursor between UpArrow and Hand on each click; any
                            // other starting cursor becomes UpArrow.
                            textBlock.Cursor = textBlock.Cursor == Cursors.UpArrow ? Cursors.Hand : Cursors.UpArrow;

                        }


                    }
                    catch (Exception exc)
                    {
                        // Errors are caught one child at a time, so a Border whose Child is not a
                        // TextBlock is logged and the other children are still toggled.
                        Console.WriteLine(exc);
                    }
                }
            }

        }
        #endregion

        #region Alert Checker
        /* Re-enables the barcode reader button and queues an alert that the scanner disconnected */
        public void ReenableBarcode()
        {
            // Unchecks the barcode button and makes it clickable again, so the user can reconnect.
            barcodeReaderButton.IsEnabled = true;
            barcodeReaderButton.IsChecked = false;
            // The message is only queued; CheckAlerts shows it on a later timer tick once the
            // window has loaded.
            AlertQueue.Enqueue(new AlertInfo
            {
                Title = "Motorola Scanner",
                Caption = $"The Scanner Disconnected",
                ButtonOptions = MessageBoxButton.OK,
            });

        }


        /* Functiom that checks the AlertQueue for Alerts to show*/
        public void CheckAlerts(object sender, ElapsedEventArgs e)
        {
            // This is a System.Timers Elapsed handler, so it can run on a thread-pool thread.
            // Nothing is shown until windowLoaded is true, and queued alerts wait until then.
            if (windowLoaded && AlertQueue.Any())
            {
                // Message boxes and status text must be created on the UI thread, hence the
                // Dispatcher.Invoke.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Only one alert is taken per tick. With three queued alerts, they appear on
                    // three successive ticks.
                    AlertInfo info = AlertQueue.Dequeue();
                    // DXMessageBox.Show blocks until the user answers, so the status text and
                    // callback below run only after the box closes.
                    MessageBoxResult result = DXMessageBox.Show(info.Caption, info.Title, info.ButtonOptions);
                    SetStatusText(WarningColor, info.Caption);
                    // The optional callback receives the button the user chose; alerts without one
                    // are simply dismissed.
                    info.CallBack?.Invoke(result);
                }));
            }
        }
        #endregion

        #region Ribbon Button Click Event Handlers

        private void aboutButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // ShowDialog makes the About window modal until it closes.
            new AboutWindow().ShowDialog();
        }

        private void softwareButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The splash text stays up for as long as the modal admin window is open, and is
            // hidden when ShowDialog returns.
            EnableSplashScreenWithText(true, "Waiting on software admin window to close");
            // Passes CheckForUpdates as a callback, so the admin window can start the updater and
            // end this process.
            new SoftwareAdminWindow(CheckForUpdates, App.MyProductChecker).ShowDialog();
            EnableSplashScreen(false);

        }

        /* Function that starts the Updater utility, exits this application in order to let the Updater run */
        private void CheckForUpdates()
        {
            try
            {
                // The "runas" verb requests elevation and only works with UseShellExecute set to
                // true. The updater starts from the current directory with "Audit" as its
                // argument.
                Process.Start(new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    WorkingDirectory = Environment.CurrentDirectory,
                    FileName = "Update Utility.exe",
                    Verb = "runas",
                    Arguments = "Audit",
                });
                // Exits immediately with code 0 after a successful launch, so the process is gone
                // while the updater runs.
                Environment.Exit(0);
            }
            catch (Exception e)
            {
                // If the launch fails, for example when the elevation prompt is declined, the
                // error is logged under "updater" and the application keeps running.
                Audit.Data.Logger.Log("updater", LogType.Error, e);
                // The caller, the admin window, receives UpdaterFailedException instead of the
                // original exception.
                throw new UpdaterFailedException();
            }
        }
        #endregion

        #region Legend Mouse Double Click
        /// <summary>
        /// Double-clicking a legend switches it between RightOutside and Right; any other
        /// horizontal position becomes RightOutside.
        /// </summary>
        private void Legend_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as Legend).HorizontalPosition = (sender as Legend).HorizontalPosition == HorizontalPosition.RightOutside
                ? HorizontalPosition.Right
                : HorizontalPosition.RightOutside;
        }
        #endregion

        #region Results View Handlers
        /// <summary>
        /// Flips the "previously connected only" setting, points the device list at Connect.Devices
        /// again, and reapplies the stored pressure-line visibility.
        /// </summary>
        private void ShowPreviousButton_Click(object sender, RoutedEventArgs e)
        {
            // The setting is toggled, not set, so each click reverses the previous one.
            var val = !App.SessionSettings.ShowOnlyPreviouslyConnectDevices;
            App.SessionSettings.ShowOnlyPreviouslyConnectDevices = val;
            // The same collection is reassigned after the flag changes, so the list is bound again
            // under the new filter setting.
            ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;
            TogglePressureLines(App.SessionSettings.PressureLinesVisible);
        }

        /// <summary>
        /// Flips the "active devices only" setting, rebinds the device list and the pressure lines,
        /// and also refreshes which settings are visible.
        /// </summary>
        private void ShowActiveButton_Click(object sender, RoutedEventArgs e)
        {
            var val = !App.SessionSettings.ShowActiveDevicesOnly;
            App.SessionSettings.ShowActiveDevicesOnly = val;
            ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;
            TogglePressureLines(App.SessionSettings.PressureLinesVisible);
            ToggleSettingsVisibility();
        }

        private void showkineticActiveMeasurementsCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Formats the tolerance and warning editors as joules with two decimals and group
        /// separators. For example, 1234.5 is displayed as "1,234.50 J" under an English culture.
        /// </summary>
        private void EzkineticToleranceAndWarningEditor_OnCustomDisplayText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e)
        {
            e.DisplayText = $"{e.EditValue:n2} J";
            // Handled must be true for the editor to use this text instead of its default display.
            e.Handled = true;
        }

        #endregion

        #region Devices Handlers

        /// <summary>
        /// Deletes the device selected in the list after a Yes/No confirmation. If nothing is
        /// selected, an error is shown in the status bar instead.
        /// </summary>
        private void DeleteDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            if ((EZMetrology.EZAnything.EZSimpleDevice)(ezDevicesListView.SelectedValue) != null)
            {
                // Answering No leaves the device and the list unchanged and shows no status
                // message.
                if (DXMessageBox.Show("Are you sure you want to delete " + (((EZMetrology.EZAnything.EZSimpleDevice)(ezDevicesListView.SelectedValue)).Name) + "?", "Delete Device", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Removes the device through Connect.SavedDevicesRemove, then rebinds the list
                    // to Connect.Devices so it reflects the removal.
                    mainViewModel.Connect.SavedDevicesRemove((EZMetrology.EZAnything.EZSimpleDevice)ezDevicesListView.SelectedValue);
                    ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;
                    SetStatusText(PositiveColor, "Device deleted");
                }

            }
            else
                SetStatusText(ErrorColor, "No device to delete");
        }

        #endregion
        #region Dev Tooling

        /// <summary>
        /// When the panel captioned "Devices" is hidden and has no saved dock situation, a
        /// placeholder pointing at its parent in DockLayout is added.
        /// </summary>
        private void dockManager_DockItemHidden(object sender, ItemEventArgs e)
        {
            // The panel is matched by its caption text, so renaming the "Devices" caption turns
            // this handling off.
            if (e.Item.SerializableDockSituation.Count() == 0 && e.Item.ActualCaption == "Devices")
            {
                e.Item.SerializableDockSituation.Add(new DevExpress.Xpf.Docking.Internal.PlaceHolder(this.DockLayout, e.Item.Parent));
            }
        }

        #endregion

        #region BottomRibbon Code
        /// <summary>
        /// Starts a Windows Forms timer that rebuilds the bottom-left device ribbon every 5000 ms.
        /// Its Tick events are raised on the thread that created it.
        /// </summary>
        public void BottomRibbonTimerActivate()
        {
            ConnectionCheckTimer = new System.Windows.Forms.Timer();
            ConnectionCheckTimer.Tick += new System.EventHandler(ConnectionCheckTimer_Tick);
            ConnectionCheckTimer.Interval = 5000;
            ConnectionCheckTimer.Start();
        }
        /// <summary>
        /// Each tick rebuilds the whole ribbon, so icons follow changes in device ConnectionStatus
        /// within about five seconds.
        /// </summary>
        private void ConnectionCheckTimer_Tick(object sender, EventArgs e)
        {
            SetUpBottomLeftDeviceRibbon();
        }

        /// <summary>
        /// Rebuilds the bottom-left ribbon from Connect.Devices: speed devices first, then energy,
        /// then pressure, or a single "No Devices Found" item when all three lists are empty.
        /// </summary>
        public void SetUpBottomLeftDeviceRibbon()
        {

            // Marshals the rebuild onto the UI thread, since the ribbon items are UI elements and
            // the method is public and may be called from other threads.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                SpeedList.Clear();
                EnergyList.Clear();
                PressureList.Clear();
                
                // The left items are cleared before new ones are added, so a device is never
                // listed twice across rebuilds.
                RibbonControl.LeftItems.Clear();
                ObservableCollection<EZMetrology.EZAnything.EZSimpleDevice> present = mainViewModel.Connect.Devices;
                // DeviceManager receives the current device collection before the three typed
                // lists are read back from it.
                DeviceManager.SetDeviceList(present);
                SpeedList = DeviceManager.GetSpeedCollection();
                EnergyList = DeviceManager.GetEnergyCollection();
                PressureList = DeviceManager.GetPressureList();

                // NoDevices is true only when the speed, energy and pressure lists are all empty.
                // A device of any other type does not count.
                if (SpeedList.Count == 0 && EnergyList.Count == 0 && PressureList.Count == 0)
                {
                    NoDevices = true;
                }
                else
                {
                    NoDevices = false;
                }

                if (NoDevices)
                {
                    AddEmptyWarningToList();
                }
                else
                {
                    foreach (EZMetrology.EZAnything.EZSimpleDevice dev in SpeedList)
                    {
                        AddDeviceStackToList(dev);
                    }
                    foreach (EZMetrology.EZAnything.EZSimpleDevice dev in EnergyList)
                    {
                        AddDeviceStackToList(dev);
                    }
                    foreach (EZMetrology.EZAnything.EZSimpleDevice dev in PressureList)
                    {
                        AddDeviceStackToList(dev);
                    }
                }
            }));
        }

        /// <summary>
        /// Adds one disabled ribbon item that shows the warning icon and the text "No Devices
        /// Found".
        /// </summary>
        public void AddEmptyWarningToList()
        {

            var icon = new Image();
            icon.Height = 17;
            icon.Width = 60;

            BarStaticItem temp = new BarStaticItem();
            temp.GlyphSize = GlyphSize.Large; ;
            temp.IsVisible = true;
            temp.ShowBorder = false;
            // "None" matches no known type in CreateDeviceIcon, so it returns the Device-Warning
            // image. Only its Source is used as the glyph.
            icon = CreateDeviceIcon("None", "Disconnected");
            
                
          
            temp.Glyph = icon.Source;

            temp.Content = "No Devices Found";
            temp.GlyphSize = GlyphSize.Large;
            temp.IsEnabled = false; temp.IsEnabled = false;
            RibbonControl.LeftItems.Add(temp);
        }

        /// <summary>
        /// Adds one ribbon item per device, showing an icon for its type and connection status,
        /// with the serial number as text.
        /// </summary>
        public void AddDeviceStackToList(EZMetrology.EZAnything.EZSimpleDevice device)
        {
            var icon = new Image();
            icon.Height = 30;
            icon.Width = 60;

            var serial = new Label();
            serial.Content = device.SerialNumber.ToString();

            StackPanel devicePanel = new StackPanel();
            devicePanel.Orientation = Orientation.Horizontal;

            BarStaticItem temp = new BarStaticItem();
            temp.GlyphSize = GlyphSize.Large; ;
            temp.IsVisible = true;
            temp.ShowBorder = false;
            // The type chooses the icon: EZSpeed, EZEnergy and EZPressure each have their own
            // image.
            if (device.Type == DeviceType.EZSpeed)
            {
                
                icon = CreateDeviceIcon("Speed", device.ConnectionStatus);
                
                
            }
            if (device.Type == DeviceType.EZEnergy)
            {
                icon = CreateDeviceIcon("Energy", device.ConnectionStatus);
                
                
            }
            if (device.Type == DeviceType.EZPressure)
            {
                icon = CreateDeviceIcon("Pressure", device.ConnectionStatus);


            }

            // For a device of any other type the placeholder Image has no Source, so the item has
            // a serial number but no glyph.
            temp.Glyph = icon.Source;
            
            // Shows the serial number as the item's text; Focusable is false so the item cannot
            // take keyboard focus.
            temp.Content = device.SerialNumber.ToString();
            temp.GlyphSize = GlyphSize.Large;
            temp.Focusable = false;

            RibbonControl.LeftItems.Add(temp);
        }

        /// <summary>
        /// Maps a type name and a connection string to a packed resource image. The comparisons are
        /// exact and case-sensitive.
        /// </summary>
        public System.Windows.Controls.Image CreateDeviceIcon(string type, string connection)
        {
            var icon = new Image();
            icon.Height = 30;
            icon.Width = 60;
            if (type == "Speed")
            {
                // Only the exact string "Connected" selects the connected image; any other status,
                // including null, shows the disconnected one.
                if (connection == "Connected")
                {
                    icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Speed-Connected.png", UriKind.Absolute));
                }
                else
                {
                    icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Speed-Disconnected.png", UriKind.Absolute));
                }
            }
            else if (type == "Energy")
            {
                if (connection == "Connected")
                {
                    icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Energy-Connected.png", UriKind.Absolute));
                }
                else
                {
                    icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Energy-Disconnected.png", UriKind.Absolute));
                }
            }
            else if (type == "Pressure")
            {
                if (connection == "Connected")
                {
                    icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Pressure-Connected.png", UriKind.Absolute));
                }
                else
                {
                    icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Pressure-Disconnected.png", UriKind.Absolute));
                }
            }

            else
            {
                // Any type other than "Speed", "Energy" or "Pressure" gets the warning image,
                // whatever the connection string.
                icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Device-Warning.png", UriKind.Absolute));
            }

            return icon;
}


        public void SetUpBottomRightLicense()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
            }));
}

        /* Helper function enables/disables Toggle Session Button */
        private void CheckActiveDoorLocation()
        {
            // Runs on the UI thread through the dispatcher, so callers on other threads can use
            // it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                
                // The session toggle is disabled only when the text is exactly "No Active Door";
                // any other text enables it.
                if (ActiveDoorLocation.Text == "No Active Door")
                {
                    toggleSessionButton.IsEnabled = false;
                }
                else
                {
                    toggleSessionButton.IsEnabled = true;
                }
            }));
        }

        #region Button event handlers

        #endregion
        #endregion
    }
}
