/*
 * The window keeps its ribbon buttons, grids, charts and settings panels in step with device state
 * reported by the connection object `mainViewModel.Connect`. `Connect_PropertyChanged` branches on
 * the changed property name and sends most UI work through `Application.Current.Dispatcher`,
 * either waiting with `Invoke` or queuing with `BeginInvoke`. `SetStatusSessionButton` and
 * `SetStatusChangeLocationsButton` derive enabled states from active sessions, available vehicles
 * and the licensed features in `listLicTypes`. The ribbon handlers add Wi-Fi devices, search for
 * Bluetooth devices, or connect every listed device in turn and push tolerances, modes, units and
 * the active door from `App.SessionSettings`. Each of these flows starts by disabling device
 * controls with `ToggleDeviceControls(false, ...)` and ends by enabling them again.
 */
using System;
using DevExpress.Xpf.Ribbon;
using System.Threading.Tasks;
using System.Linq;
using Audit.Converters;
using System.ComponentModel;
using EZMetrology.EZAnything.Data;
using DevExpress.Xpf.Grid;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data.Models;
using EZMetrology.DRM;
using System.Windows;
using System.Windows.Threading;

namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        /// <summary>
        /// Handles change notifications from the connection object by comparing `e.PropertyName`
        /// against fixed strings, so those strings must match what the sender raises. Names with no
        /// branch, and the "Mode" branch, do nothing beyond the console log.
        /// </summary>
        private void Connect_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            System.Console.WriteLine(e.PropertyName);
            if (e.PropertyName == "DoorClosed")
            {
                // With no selected location the whole DoorClosed branch is skipped, including the
                // column reveal after the dispatcher call.
                if (mainViewModel.LocationViewModel.SelectedLocation == null) { return; }
                // `Invoke` at Send priority blocks this handler until the UI work below has
                // finished, so the column loop that follows always runs after the grids are
                // refreshed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The guard is needed because `Last()` throws on an empty collection. Only the
                    // newest complete measurement set gets `IsClosed`; earlier sets keep their
                    // current flag.
                    if (mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Any())
                    {
                        foreach (Measurement m in mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last().Measurements)
                        {
                            m.IsClosed = true;
                        }
                    }
                    // Lowest closed chooses among closed readings, so it runs once the newest are
                    // marked.
                    if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive == true))
                    {
                        // Only the first active location is updated and written out, even if more
                        // than one is marked active.
                        var loc = mainViewModel.LocationViewModel.Locations.FirstOrDefault(m => m.IsActive == true);
                        loc.UpdateLowestClosed();
                        WriteLocationTexts(loc);
                    }
                    // The save is started but not awaited, so the chart and grid refreshes below
                    // run without waiting for it to finish.
                    mainViewModel.SaveDatabaseAsync();
                    // Chart line sets are recomputed before each chart control's `UpdateData`, and
                    // both grids re-read their sources last.
                    UpdateSpeedChartLines();
                    UpdateEnergyChartLines();
                    ezSpeedChart.UpdateData();
                    ezenergyEnergyChart.UpdateData();
                    ezEnergyForceChart.UpdateData();
                    ezEnergySpeedChart.UpdateData();
                    measurementGrid.RefreshData();
                    locationsGrid.RefreshData();


                }, DispatcherPriority.Send
                );


                // This loop runs outside the dispatcher call. It only ever shows the `IsClosed`
                // column, and only when `autoupdate` is true; nothing here hides it again.
                foreach (GridColumn col in measurementGrid.Columns)
                {
                    if (autoupdate == true)
                    {
                        if (col.FieldName == "IsClosed")
                        {
                            col.Visible = true;
                        }
                    }
                }
            }
            else if (e.PropertyName == "DeviceList")
            {
                // `BeginInvoke` queues the work without waiting. The device list is re-bound, then
                // settings-grid visibility and pressure lines are reapplied from session settings.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;
                    ToggleSettingsVisibility();
                    TogglePressureLines(App.SessionSettings.PressureLinesVisible);

                }), DispatcherPriority.Send);
            }
            else if (e.PropertyName == "Mode")
            {

            }
            else if (e.PropertyName == "Units")
            {
                // Units changes queue an empty action, so they have no visible effect here.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                }), DispatcherPriority.Send);
            }

            else if (e.PropertyName == "DeviceAdded")
            {
                // A newly added device can bring new measurement fields, so the measurement
                // columns are rebuilt on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(PopulateMeasurementColumns), DispatcherPriority.Send);
            }
            else if (e.PropertyName == "Devices")
            {
                Application.Current.Dispatcher.Invoke(() =>
                     {
                         // The lambda returns the assigned value, so this uses the `Func` overload
                         // of `Invoke`; the returned value is discarded.
                         return ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;
                     });
            }
            else if (e.PropertyName == "SessionActive")
            {
                // Record and download buttons are only managed when RecordData is licensed;
                // otherwise download is simply disabled. The session button is refreshed in both
                // cases.
                if (listLicTypes.Contains(AuditFeature.RecordData))
                {
                    // Each pressure or energy device with an active session disables recording,
                    // and enables download unless that device is in CrashTest mode. Example: one
                    // EZEnergy in CrashTest with an active session disables record and leaves
                    // download as it was.
                    foreach (var device in mainViewModel.Connect.Devices.Where(m => m.SessionActive))
                    {
                        if (device.Type == DeviceType.EZPressure || device.Type == DeviceType.EZEnergy)
                        {

                            if (device.Mode != DeviceMode.CrashTest)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                    downloadDataButton.IsEnabled = true
                                );
                            }

                            Application.Current.Dispatcher.Invoke(() =>
                                recordDataButton.IsEnabled = false
                            );
                        }
                    }

                    // This check runs after the loop, so it overrides it: when no pressure or
                    // energy device has a session, download is disabled.
                    if (!mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZPressure || m.Type == DeviceType.EZEnergy).Any(m => m.SessionActive))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                            downloadDataButton.IsEnabled = false
                        );
                    }

                    // Recording is re-enabled only when no device of any type has a session and at
                    // least one initialized pressure or energy device exists. An active session on
                    // an EZSpeed alone leaves the record button unchanged here.
                    if (!mainViewModel.Connect.Devices.Any(m => m.SessionActive))
                    {
                        if (mainViewModel.Connect.Devices.Where(m => m.Status == InitializationStatus.Initialized).Any(m => m.Type == DeviceType.EZPressure || m.Type == DeviceType.EZEnergy))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                                recordDataButton.IsEnabled = true
                            );
                        }
                    }
                }
                else
                {
                    // Unlike the other branches, this assignment is made directly and not through
                    // the dispatcher.
                    downloadDataButton.IsEnabled = false;
                }

                SetStatusSessionButton();
            }
            else if (e.PropertyName == "DeviceUninitialized")
            {
                // Once the last initialized pressure or energy device is gone, there is nothing
                // left to record from, so the record button is disabled.
                if (!mainViewModel.Connect.Devices.Any(m => m.Status == InitializationStatus.Initialized && (m.Type == DeviceType.EZPressure || m.Type == DeviceType.EZEnergy)))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        recordDataButton.IsEnabled = false
                    );
                }

                // The countdown window is closed only when `IsManual` is true and no initialized
                // device in CrashTest mode remains.
                if (!mainViewModel.Connect.Devices.Any(m => m.Status == InitializationStatus.Initialized && m.Mode == DeviceMode.CrashTest))
                {

                    if (IsManual == true)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            countdownWin.CloseFromMainViewModel();
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Locks the settings, locations grid, vehicle creation and measurement editing while any
        /// device has an active session, and unlocks them when none does.
        /// </summary>
        private void SetStatusSessionButton()
        {

            // The session test runs on the calling thread; only the control changes are marshalled
            // to the UI thread.
            if (mainViewModel.Connect.Devices.Any(m => m.SessionActive))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    toggleSessionButton.IsChecked = true;
                    toggleSessionButton.Content = "End Session";
                    toggleSessionButton.IsEnabled = true;
                    mainSettingsGrid.IsEnabled = false;
                    locationsGrid.IsEnabled = false;
                    createVehicleButton.IsEnabled = false;
                    BtnEditSelectedMeasurements.IsEnabled = false;
                })
                    );
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    toggleSessionButton.IsChecked = false;
                    toggleSessionButton.Content = "Start Session";
                    // This compares the label against an exact string. The start button stays
                    // disabled while the placeholder text is shown, so changing that text
                    // elsewhere changes this behaviour.
                    if (ActiveDoorVehicle.Text == "No Active Vehicle")
                        toggleSessionButton.IsEnabled = false;
                    else
                        toggleSessionButton.IsEnabled = true;
                    BtnEditSelectedMeasurements.IsEnabled = true;

                    mainSettingsGrid.IsEnabled = true;
                    locationsGrid.IsEnabled = true;
                    createVehicleButton.IsEnabled = true;
                })
                    );
            }


        }

        /// <summary>
        /// The vehicle check comes first. Without available vehicles the door menu is disabled
        /// whatever the licence, and with vehicles it follows the RecordSession licence.
        /// </summary>
        private void SetStatusChangeLocationsButton()
        {
            if (!mainViewModel.CheckAvailableVehicles())
            {
                doorLocationMenu.IsEnabled = false;
                return;
            }

            if (listLicTypes.Contains(AuditFeature.RecordSession))
            {
                doorLocationMenu.IsEnabled = true;
            }
            else
            {
                doorLocationMenu.IsEnabled = false;
            }
        }

        /// <summary>
        /// With HideDeviceSettings set, each settings grid is shown only while an active device
        /// of its type exists. Otherwise all three are shown.
        /// </summary>
        private void ToggleSettingsVisibility()
        {
            if (App.SessionSettings.HideDeviceSettings)
            {
                // A grid counts as needed only when a device of that type has `IsActive` set. A
                // connected but inactive device does not show it.
                ezspeedSettingsGrid.Visibility = mainViewModel.Connect.Devices.Any(d => d.Type == DeviceType.EZSpeed && d.IsActive) ? Visibility.Visible : Visibility.Collapsed;
                ezpressureSettingsGrid.Visibility = mainViewModel.Connect.Devices.Any(d => d.Type == DeviceType.EZPressure && d.IsActive) ? Visibility.Visible : Visibility.Collapsed;
                ezenergySettingsGrid.Visibility = mainViewModel.Connect.Devices.Any(d => d.Type == DeviceType.EZEnergy && d.IsActive) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                ezspeedSettingsGrid.Visibility = Visibility.Visible;
                ezpressureSettingsGrid.Visibility = Visibility.Visible;
                ezenergySettingsGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// `ShowDialog` blocks until the IP dialog closes, and the splash text covers that wait.
        /// </summary>
        private async void addWifiDevice_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            EnableSplashScreenWithText(true, "Waiting On Wifi Device Window To Close");
            InputDialog inputBox = new InputDialog("Wi-Fi Connection", "Enter the IP address for each device (seperated by a comma):", "");
            inputBox.ShowDialog();

            try
            {
                // An empty entry skips the connection loop and goes straight to the refresh and
                // splash removal at the end.
                if (inputBox.Values.Any())
                {
                    ToggleDeviceControls(false, "Connecting Devices... Please wait");
                    // Devices are connected one at a time with a 1.5 s pause after each. Example:
                    // two values give two connection attempts and about 3 s of waiting.
                    for (int i = 0; i < inputBox.Values.Count(); i++)
                    {
                        // The splash is shown again on each pass because the end of each pass
                        // hides it.
                        EnableSplashScreenWithText(true, "Connecting Devices... Please wait");
                        mainViewModel.Connect.CreateAndConnectToWifiDevice(inputBox.Values[i]);
                        await Task.Delay(1500);
                        EnableSplashScreen(false);
                    }
                }
            }
            catch
            {
                // An exception stops the remaining connection attempts. The message is shown, and
                // execution still continues to the refresh below.
                SetStatusText(ErrorColor, "Not all devices were able to connect");
                EnableSplashScreenWithText(false, "");
            }

            // This runs on both success and failure, so device controls are always re-enabled.
            refreshColsAndCtrls();
            EnableSplashScreenWithText(false, "");
        }

        private async void searchForDevicesButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            ToggleDeviceControls(false, "Finding Devices... Please wait");
            // Pending data is saved before the device search begins.
            await mainViewModel.SaveDatabaseAsync();

            bool showPrevious = !App.SessionSettings.ShowOnlyPreviouslyConnectDevices;
            // The setting flips on every click, so consecutive searches alternate between the two
            // filtering states.
            App.SessionSettings.ShowOnlyPreviouslyConnectDevices = !App.SessionSettings.ShowOnlyPreviouslyConnectDevices;

            try
            {
                // Search failures are swallowed, and the list is still re-bound and controls
                // re-enabled afterwards.
                await mainViewModel.Connect.SearchForBluetoothDevices();
            }
            catch
            {
            }

            ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;
            refreshColsAndCtrls();
        }

        /// <summary>
        /// Shared tail of the device flows: measurement columns are rebuilt before controls are
        /// re-enabled.
        /// </summary>
        private void refreshColsAndCtrls()
        {
            PopulateMeasurementColumns();
            ToggleDeviceControls(true, "");
        }

        private async void connectAllDevicesButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // `ConnectAllDevices` is `async void` and not awaited, so this handler returns at its
            // first await while the connection sequence continues.
            ConnectAllDevices();

        }

        /// <summary>
        /// Devices are processed strictly one after another in list order. Each device is
        /// connected, polled until it settles, configured by type if initialized, and then given
        /// the active door. The session button stays disabled for the whole run.
        /// </summary>
        private async void ConnectAllDevices()
        {
            ToggleDeviceControls(false, "Connecting Devices... Please wait");
            toggleSessionButton.IsEnabled = false;
            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices)
            {

                await Task.Run(() =>
                {
                    // `Task.Run` moves the connect call off the UI thread. The await then resumes
                    // here before the next device starts.
                    mainViewModel.Connect.Select(device).ConnectToDevice();
                });

                await Task.Delay(2000);

                // This loop has no time limit. It ends only once the connection text is neither
                // "Connecting" nor "Connected", or the status is neither Initializing nor
                // Discovering. It checks every 2 s.
                while ((device.ConnectionStatus == "Connecting" || device.ConnectionStatus == "Connected") &&
                        (device.Status == InitializationStatus.Initializing || device.Status == InitializationStatus.Discovering))
                {
                    await Task.Delay(2000);
                }

                // Only devices that reached Initialized are configured. Others skip straight to
                // the door step below.
                if (device.Type == DeviceType.EZSpeed && device.Status == InitializationStatus.Initialized)
                {

                    double num = App.SessionSettings.ActualEzSpeedUpperTolerance;
                    // The value is truncated to two decimals only when it has a fraction. Example:
                    // 12.3456 becomes 1234.56, then 1234, then 12.34. A negative value with a
                    // fraction gives a negative remainder and passes through unchanged.
                    if (num % 1 > 0)
                    {
                        num = (Math.Truncate(num * 100)) / 100;
                    }
                    // Speed limits are converted from the display units to the base unit before
                    // being sent to the device.
                    num = UnitConverters.SpeedUnitsToBase(num, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperTolerance(num);
                    num = App.SessionSettings.ActualEzSpeedUpperWarning;
                    if (num % 1 > 0)
                    {
                        num = (Math.Truncate(num * 100)) / 100;
                    }
                    num = UnitConverters.SpeedUnitsToBase(num, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperWarning(num);

                    num = App.SessionSettings.ActualEzSpeedLowerTolerance;
                    if (num % 1 > 0)
                    {
                        num = (Math.Truncate(num * 100)) / 100;
                    }
                    num = UnitConverters.SpeedUnitsToBase(num, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerTolerance(num);

                    num = App.SessionSettings.ActualEzSpeedLowerWarning;
                    if (num % 1 > 0)
                    {
                        num = (Math.Truncate(num * 100)) / 100;
                    }
                    num = UnitConverters.SpeedUnitsToBase(num, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerWarning(num);
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZSpeedMode);
                    num = App.SessionSettings.ActualEzSpeedGapTolerance;
                    if (num % 1 > 0)
                    {
                        num = (Math.Truncate(num * 100)) / 100;
                    }
                    num = UnitConverters.SpeedUnitsToBase(num, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetGapTolerance(num);

                    // The unit comes from the combobox index cast to the enum, so the item order
                    // in that combobox must match the enum order.
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement((UnitsOfMeasurement)ezspeedUnitsCombobox.SelectedIndex);
                    // `ConfigureDevice` is called after all the setters. The 2 s pause then gives
                    // the device time before the next step.
                    mainViewModel.Connect.Select(device).ConfigureDevice();

                    await Task.Delay(2000);
                }
                else if (device.Type == DeviceType.EZEnergy && device.Status == InitializationStatus.Initialized)
                {

                    // Energy limits are already stored in base units, so they are truncated but
                    // not converted.
                    double number = App.SessionSettings.EzEnergyUtBase;
                    if (number % 1 > 0)
                    {
                        number = Math.Truncate(number * 100) / 100;
                    }
                    mainViewModel.Connect.Select(device).SetUpperTolerance(number);

                    number = App.SessionSettings.EzEnergyUwBase;
                    if (number % 1 > 0)
                    {
                        number = Math.Truncate(number * 100) / 100;
                    }
                    mainViewModel.Connect.Select(device).SetUpperWarning(number);

                    number = App.SessionSettings.EzEnergyLtBase;
                    if (number % 1 > 0)
                    {
                        number = Math.Truncate(number * 100) / 100;
                    }
                    mainViewModel.Connect.Select(device).SetLowerTolerance(number);

                    number = App.SessionSettings.EzEnergyLwBase;
                    if (number % 1 > 0)
                    {
                        number = Math.Truncate(number * 100) / 100;
                    }
                    mainViewModel.Connect.Select(device).SetLowerWarning(number);

                    // Gap tolerance, angle and radius values are passed as stored, without the
                    // two-decimal truncation.
                    mainViewModel.Connect.Select(device).SetGapTolerance(App.SessionSettings.EzEnergyGtBase);
                    mainViewModel.Connect.Select(device).SetMaxAngle(App.SessionSettings.EzEnergyMaBase);
                    mainViewModel.Connect.Select(device).SetRadiusofCurvature(App.SessionSettings.EzEnergyRaBase);
                    mainViewModel.Connect.Select(device).SetAngleforSpeed(App.SessionSettings.EzEnergyMmAngleBase);
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZEnergyMode);
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.EnergyUnits);
                    mainViewModel.Connect.Select(device).ConfigureDevice();

                    await Task.Delay(2000);
                }
                else if (device.Type == DeviceType.EZPressure && device.Status == InitializationStatus.Initialized)
                {
                    // Pressure devices only receive units and mode before being configured.
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.PressureUnits);
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZPressureMode);
                    mainViewModel.Connect.Select(device).ConfigureDevice();

                    await Task.Delay(2000);
                }

                // The door step runs for every device, whatever its type or status, whenever an
                // active location exists.
                if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive == true))
                {
                    if (listLicTypes.Contains(AuditFeature.RecordSession))
                    {
                        Console.WriteLine("set door");
                        // The door and window of the same side map to the same door value. A name
                        // that matches none of them leaves `None`, and `None` is still sent to the
                        // device.
                        DoorLocation doorLocation = DoorLocation.None;
                        if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Left Front Door" ||
                            mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Left Front Window")
                        {
                            doorLocation = DoorLocation.LeftFront;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Left Rear Door" ||
                            mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Left Rear Window")
                        {
                            doorLocation = DoorLocation.LeftRear;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Right Front Door" ||
                            mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Right Front Window")
                        {
                            doorLocation = DoorLocation.RightFront;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Right Rear Door" ||
                            mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Right Rear Window")
                        {
                            doorLocation = DoorLocation.RightRear;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Name == "Trunk")
                        {
                            doorLocation = DoorLocation.Trunk;
                        }

                        // Door display and activation are separated by fixed waits: 3 s, then 2 s
                        // after activating. With the 2 s post-connect wait and 2 s configuration
                        // pause, each licensed, initialized device takes at least 9 s.
                        mainViewModel.Connect.Select(device).DisplayDoors(doorLocation);
                        await Task.Delay(3000);
                        mainViewModel.Connect.Select(device).ActivateDoor(doorLocation);
                        await Task.Delay(2000);
                    }
                    // The active location is assigned to the device even when RecordSession is not
                    // licensed.
                    device.Location = mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault();
                }
            }

            // After the last device, a final 1 s pause passes before the session button is enabled
            // and the door, control and record states are re-evaluated.
            await Task.Delay(1000);
            toggleSessionButton.IsEnabled = true;
            CheckActiveDoorLocation();
            ToggleDeviceControls(true, "");
            ToggleRecordState();
        }
    }
}
