/*
 * Handles the device side of the main window. A double-click connects or disconnects the selected
 * device, and a connect pushes the session's speed, energy or pressure settings to it. The
 * editors, chart lines and session settings are kept in step as values change. On connect, the
 * code waits for the device's Status to leave Initializing, moves that device type's settings grid
 * to child index 1, sends the configuration, and then refreshes the buttons through
 * ToggleRecordState and related calls. Each energy limit edit goes through one of four
 * Handle...Input methods, which take all four limits by ref and accept, widen or revert the new
 * value. SetToleranceValues loads session values into the editors with the energy handlers
 * detached, so loading does not re-run that logic.
 */
using Audit.Converters;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Ribbon;
using EZMetrology.DRM;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Audit
{
    public partial class MainWindow : DXRibbonWindow
    {
        /// <summary>
        /// Toggles the selected device: a connected, initialized device is disconnected, and
        /// anything else goes down the connect path. Controls are disabled near the start, and
        /// every return path turns the list and session button back on; a new early return must do
        /// the same or the window stays locked. As an async void handler, exceptions thrown after
        /// an await are not returned to any caller.
        /// </summary>
        private async void DoubleClickEzDevice(object sender, MouseButtonEventArgs e)
        {
            // Any of these licence states blocks both connect and disconnect before any control is
            // touched, so nothing needs restoring on this return.
            if (productStatus == EzKey.EzKeyStatus.error || productStatus == EzKey.EzKeyStatus.TooManyInstances || productStatus == EzKey.EzKeyStatus.TimeExpired|| productStatus == EzKey.EzKeyStatus.announce_sunset || productStatus == EzKey.EzKeyStatus.announce_maintenance)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("Please check the software admin window for information regarding your license");
                });
                return;
            }

            // Both values are read once, up front, so selection or combo box changes during the
            // later awaits do not affect this call. The connection type relies on the combo box
            // item order matching the ConnectionTypes enum order.
            var device = (EZSimpleDevice)ezDevicesListView.SelectedValue;
            var connectionType = (ConnectionTypes)connectionTypeComboBox.SelectedIndex;
            // Disabled before the null check, which is why the null path below has to turn it back
            // on.
            toggleSessionButton.IsEnabled = false;
            if (device != null)
            {
                // disable the UI if the click was possibly valid (didnt come from the first click of an unselected device)
                ToggleDeviceControls(false, device.ConnectionStatus == "Connected" ? "Disconnecting Device... Please wait" : "Connecting Device... Please wait");
                ezDevicesListView.IsEnabled = false;
            }
            // With no selection, only the session button was disabled, so only it is restored.
            if (device == null)
            {
                toggleSessionButton.IsEnabled = true;
                return;
            }
            // if there are any devices the user may need to provide IP information for wifi
            if (mainViewModel.Connect.Devices.Any())
            {
                // if the right button was pressed, we need an IP
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    // Holding the right button forces the IP prompt even when an address is
                    // already set; the current address is the dialog's default text.
                    InputDialog inputDialog = new InputDialog("Wifi Connection", "Enter the IP address for the device:", device.IpAddress);
                    inputDialog.ShowDialog();
                    // An empty Values list is treated as a cancel, and only the first value is
                    // used. A new IP is always paired with a zeroed BluetoothAddress.
                    if (inputDialog.Values.Any())
                    {
                        device.IpAddress = inputDialog.Values[0];
                        device.BluetoothAddress = 0;
                    }
                    else
                    {
                        // if the user cancels the dialog then undo everything
                        AlertQueue.Enqueue(new AlertInfo
                        {
                            Title = "Error",
                            Caption = "No value entered.",
                            ButtonOptions = MessageBoxButton.OK
                        });
                        // Undoes the disabling done above and re-evaluates the door-location state
                        // before leaving.
                        ToggleDeviceControls(true, "");
                        ezDevicesListView.IsEnabled = true;
                        toggleSessionButton.IsEnabled = true;
                        CheckActiveDoorLocation();
                        return;
                    }
                }

                // Without the right button, the prompt appears only for a Wi-Fi connection to a
                // disconnected device with no IP yet. For example, a device whose IP is already
                // set goes straight on to connecting.
                if (String.IsNullOrEmpty(device.IpAddress) && connectionType == ConnectionTypes.Wifi && device.ConnectionStatus == "Disconnected")
                {
                    InputDialog inputDialog = new InputDialog("Wi-Fi Connection", "Enter the IP address for the device:", "");
                    inputDialog.ShowDialog();
                    if (inputDialog.Values.Any())
                    {
                        device.IpAddress = inputDialog.Values[0];
                        device.BluetoothAddress = 0;
                    }
                    else
                    {
                        // if the user cancels the dialog then undo everything
                        AlertQueue.Enqueue(new AlertInfo
                        {
                            Title = "Error",
                            Caption = "No value entered.",
                            ButtonOptions = MessageBoxButton.OK
                        });
                        // Restores the list, device controls and session button, as the
                        // right-button cancel path does.
                        ToggleDeviceControls(true, "");
                        ezDevicesListView.IsEnabled = true;
                        toggleSessionButton.IsEnabled = true;
                        return;
                    }
                }
            }

            // Both the status text and the Status enum must say Initialized; a device that is still
            // initializing falls through to the connect path.
            if (device.ConnectionStatus == "Connected" && device.Status == InitializationStatus.Initialized) // Disconnect
            {
                // SessionActive is cleared before the button updates and the download-button
                // check, so those already see this device as out of its session.
                device.SessionActive = false;
                SetStatusSessionButton();
                SetStatusChangeLocationsButton();

                // The download button is turned off only when no other energy or pressure device
                // still has an active session.
                if (!mainViewModel.Connect.Devices.Any(m => (m.Type == DeviceType.EZEnergy || m.Type == DeviceType.EZPressure) && m.SessionActive == true))
                {
                    Application.Current.Dispatcher.Invoke(() => downloadDataButton.IsEnabled = false);
                }

                // The disconnect is called directly on the UI thread, not wrapped in Task.Run as
                // the connect is.
                mainViewModel.Connect.Select(device).DisconnectFromDevice(false);
                // This counter feeds the single-device licence check below. It is decremented here
                // and incremented only after a connect reaches Initialized.
                numConnectedDevices--;
                // Resetting Status means the next double-click on this device takes the connect
                // path.
                device.Status = InitializationStatus.NotInitialized;
                ToggleDeviceControls(true);
                ToggleRecordState();
                ezDevicesListView.IsEnabled = true;
                toggleSessionButton.IsEnabled = true;
                CheckActiveDoorLocation();
                return;
            }

            // Connect
            if (numConnectedDevices < 1 || listLicTypes.Contains(AuditFeature.MultiDevices))
            {
                // Reached only when no device is counted as connected or the MultiDevices feature
                // is licensed. Otherwise the connect is skipped without a message, and the Status
                // check below decides the rest.
                Console.WriteLine("initialize");
                // Set before connecting so the polling loop below waits until Status is changed
                // elsewhere.
                device.Status = InitializationStatus.Initializing;

                // some info: Do not attempt to connect to a device that is already connected : cannot directly interact with the model
                await Task.Run(() => mainViewModel.Connect.Select(device).ConnectToDevice());
                // ConnectToDevice ran on a pool thread so the window stays responsive. After it
                // returns, a fixed 5-second pause comes before the first Status check, and then
                // Status is rechecked every 3 seconds behind a splash screen. The loop has no
                // timeout: it ends only when Status leaves Initializing.
                await Task.Delay(5000);
                while (device.Status == InitializationStatus.Initializing)
                {
                    EnableSplashScreenWithText(true, "Initializing");
                    await Task.Delay(3000);
                }
            }
            // if connection is successful, these things need to occur
            if (device.Status == InitializationStatus.Initialized)
            {
                // The device is counted as connected only once Initialized, so a failed connect
                // leaves the counter unchanged.
                numConnectedDevices++;
                try
                {
                    // Moves the settings grid for this device type to child index 1 of
                    // mainSettingsGrid. Remove comes first because a WPF element can have only one
                    // logical parent, and inserting an element that is already a child throws.
                    // Other device types leave the grids as they are.
                    switch (device.Type)
                    {
                        case DeviceType.EZEnergy:
                            mainSettingsGrid.Children.Remove(ezenergySettingsGrid);
                            mainSettingsGrid.Children.Insert(1, ezenergySettingsGrid);
                            break;
                        case DeviceType.EZSpeed:
                            mainSettingsGrid.Children.Remove(ezspeedSettingsGrid);
                            mainSettingsGrid.Children.Insert(1, ezspeedSettingsGrid);
                            break;
                        case DeviceType.EZPressure:
                            mainSettingsGrid.Children.Remove(ezpressureSettingsGrid);
                            mainSettingsGrid.Children.Insert(1, ezpressureSettingsGrid);
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the reorder, such as Insert at index 1 into a collection
                    // with no children, is only logged, and configuration still proceeds.
                    Console.WriteLine("Error Occurred");
                }
                Console.WriteLine("configure device");
                // configure the device once the connection is successful
                if (device.Type == DeviceType.EZSpeed)
                {
                    // if the increment is an issue, round it to the nearest 100th
                    double upperTol = App.SessionSettings.ActualEzSpeedUpperTolerance;
                    // Values with a fraction are truncated, not rounded, to two decimals before
                    // conversion. For example, 12.3456 times 100 is 1234.56, which truncates to
                    // 1234 and gives 12.34. A whole value such as 12 has remainder 0 and is left
                    // as is.
                    if (upperTol % 1 > 0) upperTol = Math.Truncate(upperTol * 100) / 100;
                    // Session speed values are held in the session's SpeedUnits and converted to
                    // base units before being sent. The same truncate-then-convert steps repeat
                    // for each speed limit below.
                    upperTol = UnitConverters.SpeedUnitsToBase(upperTol, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperTolerance(upperTol);

                    double upperWarning = App.SessionSettings.ActualEzSpeedUpperWarning;
                    if (upperWarning % 1 > 0) upperWarning = Math.Truncate(upperWarning * 100) / 100;
                    upperWarning = UnitConverters.SpeedUnitsToBase(upperWarning, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperWarning(upperWarning);

                    double lowerWarning = App.SessionSettings.ActualEzSpeedLowerWarning;
                    if (lowerWarning % 1 > 0) lowerWarning = Math.Truncate(lowerWarning * 100) / 100;
                    lowerWarning = UnitConverters.SpeedUnitsToBase(lowerWarning, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerWarning(lowerWarning);

                    double lowerTol = App.SessionSettings.ActualEzSpeedLowerTolerance;
                    if (lowerTol % 1 > 0) lowerTol = Math.Truncate(lowerTol * 100) / 100;
                    lowerTol = UnitConverters.SpeedUnitsToBase(lowerTol, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerTolerance(lowerTol);

                    // The mode is sent in the middle of the limit calls, with no conversion.
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZSpeedMode);

                    double gapTol = App.SessionSettings.ActualEzSpeedGapTolerance;
                    if (gapTol % 1 > 0) gapTol = Math.Truncate(gapTol * 100) / 100;
                    gapTol = UnitConverters.SpeedUnitsToBase(gapTol, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetGapTolerance(gapTol);


                    // The units come from the combo box index cast to UnitsOfMeasurement, so the
                    // item order must follow the enum order.
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement((UnitsOfMeasurement)ezspeedUnitsCombobox.SelectedIndex);

                    // All the speed Set calls come before this 2-second pause and the final
                    // ConfigureDevice.
                    await Task.Delay(2000);
                    mainViewModel.Connect.Select(device).ConfigureDevice();
                }

                if (device.Type == DeviceType.EZEnergy)
                {
                    // double editors need to see values in correct units
                    mainViewModel.Connect.Select(device).SetUpperTolerance(App.SessionSettings.EzEnergyUtBase);
                    // Energy values are passed exactly as stored in session settings, without the
                    // truncation and unit conversion applied to speed values.
                    mainViewModel.Connect.Select(device).SetUpperWarning(App.SessionSettings.EzEnergyUwBase);
                    mainViewModel.Connect.Select(device).SetLowerWarning(App.SessionSettings.EzEnergyLwBase);
                    mainViewModel.Connect.Select(device).SetLowerTolerance(App.SessionSettings.EzEnergyLtBase);
                    mainViewModel.Connect.Select(device).SetGapTolerance(App.SessionSettings.EzEnergyGtBase);
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZEnergyMode);
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.EnergyUnits);
                    mainViewModel.Connect.Select(device).SetMaxAngle(App.SessionSettings.EzEnergyMaBase);
                    mainViewModel.Connect.Select(device).SetAngleforSpeed(App.SessionSettings.EzEnergyMmAngleBase);
                    mainViewModel.Connect.Select(device).SetRadiusofCurvature(App.SessionSettings.EzEnergyRaBase);
                    // Energy is the only type that calls SendTolerances before ConfigureDevice,
                    // and its 2-second pause comes after configuring rather than before.
                    mainViewModel.Connect.Select(device).SendTolerances(false);
                    mainViewModel.Connect.Select(device).ConfigureDevice();
                    await Task.Delay(2000);
                }
                if (device.Type == DeviceType.EZPressure)
                {
                    // Pressure sends only units and mode; no limits are pushed for it here.
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.PressureUnits);
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZPressureMode);

                    await Task.Delay(2000);
                    mainViewModel.Connect.Select(device).ConfigureDevice();
                }
            }
            // The session button stays disabled while any calibrated device has an active session;
            // otherwise it is re-enabled after being disabled at the start.
            if (!mainViewModel.Connect.Devices.Any(m => m.Mode == DeviceMode.Calibrated && m.SessionActive == true))
            {
                toggleSessionButton.IsEnabled = true;
            }

            // These closing UI steps run whether the connect succeeded, failed or was skipped by
            // the licence check.
            CheckActiveDoorLocation();
            ToggleDeviceControls(true);
            ToggleRecordState();

            // The download button needs both an energy or pressure device in an active session and
            // the kDataStorage feature. Because this code resumes on the UI thread after its
            // awaits, Dispatcher.Invoke runs the delegate straight away.
            if (mainViewModel.Connect.Devices.Any(m => (m.Type == DeviceType.EZEnergy || m.Type == DeviceType.EZPressure) && m.SessionActive == true) && listLicTypes.Contains(AuditFeature.kDataStorage))
            {
                Application.Current.Dispatcher.Invoke(() => downloadDataButton.IsEnabled = true);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => downloadDataButton.IsEnabled = false);
            }

            ezDevicesListView.IsEnabled = true;

            // Waits one second before refreshing the list so item bindings are re-read.
            await Task.Delay(1000);
            ezDevicesListView.Items.Refresh();
            // canDelete is set only at the end of this path; the early returns and the disconnect
            // path leave it unchanged.
            canDelete = true;
        }

        /// <summary>
        /// Enables recording when three things hold: some initialized energy or pressure device
        /// exists, the kDataStorage feature is licensed, and no device has an active session. If
        /// the first two hold but a session is active, the button keeps its current state rather
        /// than being disabled. For example, a button that is already enabled stays enabled during
        /// a session.
        /// </summary>
        private void ToggleRecordState()
        {

            if (mainViewModel.Connect.Devices.Any(m => m.Status == InitializationStatus.Initialized && (m.Type == DeviceType.EZEnergy || m.Type == DeviceType.EZPressure)) && listLicTypes.Contains(AuditFeature.kDataStorage))
            {

                if (!mainViewModel.Connect.Devices.Any(m => m.SessionActive))
                {
                    recordDataButton.IsEnabled = true;
                }
            }
            else
            {
                recordDataButton.IsEnabled = false;
            }
        }
        /// <summary>
        /// Stores the index cast to ConnectionTypes, so the combo box item order must match the
        /// enum.
        /// </summary>
        private void connectionTypeComboBox_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            App.SessionSettings.EnabledConnectionTypes = (ConnectionTypes)connectionTypeComboBox.SelectedIndex;
        }
        /// <summary>
        /// Loads the session values into the speed and energy editors and their chart lines, then
        /// recomputes both charts. For Feet and M, the Text of the four speed limits (not the gap)
        /// is overwritten with values rounded to two places.
        /// </summary>
        private void SetToleranceValues()
        {
            // upper tolerance speed
            ezspeedUpperToleranceEditor.Value = (decimal)App.SessionSettings.ActualEzSpeedUpperTolerance;
            // lower tolerance speed
            ezspeedLowerToleranceEditor.Value = (decimal)App.SessionSettings.ActualEzSpeedLowerTolerance;
            // upper warning speed
            ezspeedUpperWarningToleranceEditor.Value = (decimal)App.SessionSettings.ActualEzSpeedUpperWarning;
            // lower warning speed
            ezspeedLowerWarningToleranceEditor.Value = (decimal)App.SessionSettings.ActualEzSpeedLowerWarning;
            // gap tolerance speed
            ezspeedGapToleranceEditor.Value = (decimal)App.SessionSettings.ActualEzSpeedGapTolerance;
            // round displayed speed values
            if (App.SessionSettings.SpeedUnits == UnitsOfMeasurement.Feet || App.SessionSettings.SpeedUnits == UnitsOfMeasurement.M)
            {
                ezspeedUpperToleranceEditor.Text = Math.Round(ezspeedUpperToleranceEditor.Value, 2).ToString();
                ezspeedUpperWarningToleranceEditor.Text = Math.Round(ezspeedUpperWarningToleranceEditor.Value, 2).ToString();
                ezspeedLowerWarningToleranceEditor.Text = Math.Round(ezspeedLowerWarningToleranceEditor.Value, 2).ToString();
                ezspeedLowerToleranceEditor.Text = Math.Round(ezspeedLowerToleranceEditor.Value, 2).ToString();

            }
            // speed chart lines
            upperToleranceSpeedLine.Value = (double)ezspeedUpperToleranceEditor.Value;
            upperWarningSpeedLine.Value = (double)ezspeedUpperWarningToleranceEditor.Value;
            lowerWarningSpeedLine.Value = (double)ezspeedLowerWarningToleranceEditor.Value;
            lowerToleranceSpeedLine.Value = (double)ezspeedLowerToleranceEditor.Value;

            // Each energy handler is removed before its editor is assigned and added back
            // afterwards. Otherwise, assigning Value would run the Handle...Input logic and
            // rewrite the session limits partway through loading. The max angle editor's handler
            // is not detached; it only copies the value back into session settings.
            ezenergyUpperToleranceEditor.EditValueChanged -= new EditValueChangedEventHandler(ezenergyUpperToleranceEditor_EditValueChanged);
            ezenergyLowerToleranceEditor.EditValueChanged -= new EditValueChangedEventHandler(ezenergyLowerToleranceEditor_EditValueChanged);
            ezenergyUpperWarningToleranceEditor.EditValueChanged -= new EditValueChangedEventHandler(ezenergyUpperWarningToleranceEditor_EditValueChanged);
            ezenergyLowerWarningToleranceEditor.EditValueChanged -= new EditValueChangedEventHandler(ezenergyLowerWarningToleranceEditor_EditValueChanged);
            ezenergyGapToleranceEditor.EditValueChanged -= new EditValueChangedEventHandler(ezenergyGapToleranceEditor_EditValueChanged);
            // upper tolerance energy
            ezenergyUpperToleranceEditor.Value = (decimal)App.SessionSettings.EzEnergyUtBase;
            // lower tolerance energy
            ezenergyLowerToleranceEditor.Value = (decimal)App.SessionSettings.EzEnergyLtBase;
            // upper warning energy
            ezenergyUpperWarningToleranceEditor.Value = (decimal)App.SessionSettings.EzEnergyUwBase;
            // lower warning energy
            ezenergyLowerWarningToleranceEditor.Value = (decimal)App.SessionSettings.EzEnergyLwBase;
            // max angle energy
            ezenergyMaxAngleEditor.Value = (decimal)App.SessionSettings.EzEnergyMaBase;
            // gap tolerance energy
            ezenergyGapToleranceEditor.Value = (decimal)App.SessionSettings.EzEnergyGtBase;
            // energy chart lines

            upperToleranceEnergyLine.Value = (double)ezenergyUpperToleranceEditor.Value;
            upperWarningEnergyLine.Value = (double)ezenergyUpperWarningToleranceEditor.Value;
            lowerWarningEnergyLine.Value = (double)ezenergyLowerWarningToleranceEditor.Value;
            lowerTolerenceEnergyLine.Value = (double)ezenergyLowerToleranceEditor.Value;
            maxAngleEnergyLine.Value = (double)ezenergyMaxAngleEditor.Value;
            // These must re-attach exactly the handlers removed above, because a handler added
            // twice would run twice on each edit.
            ezenergyUpperToleranceEditor.EditValueChanged += new EditValueChangedEventHandler(ezenergyUpperToleranceEditor_EditValueChanged);
            ezenergyLowerToleranceEditor.EditValueChanged += new EditValueChangedEventHandler(ezenergyLowerToleranceEditor_EditValueChanged);
            ezenergyUpperWarningToleranceEditor.EditValueChanged += new EditValueChangedEventHandler(ezenergyUpperWarningToleranceEditor_EditValueChanged);
            ezenergyLowerWarningToleranceEditor.EditValueChanged += new EditValueChangedEventHandler(ezenergyLowerWarningToleranceEditor_EditValueChanged);
            ezenergyGapToleranceEditor.EditValueChanged += new EditValueChangedEventHandler(ezenergyGapToleranceEditor_EditValueChanged);

            UpdateSpeedChartLines();
            UpdateEnergyChartLines();
        }
        /// <summary>
        /// The speed gap editor only recomputes the speed chart on change; it writes nothing to
        /// session settings.
        /// </summary>
        private void ezspeedGapToleranceEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            UpdateSpeedChartLines();
        }
        /// <summary>
        /// Rebuilds the four energy limits with the edited value as the upper tolerance and lets
        /// HandleUpperToleranceInput adjust them. It then writes the editor value, all four session
        /// limits and the chart line back.
        /// </summary>
        private void ezenergyUpperToleranceEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // update the tolerances (in base units)
            double newVal = (double)(decimal)e.NewValue;
            // ut starts as the new value, not the stored one, so the helper sees upper tolerance
            // already equal to newVal.
            double ut = newVal;
            double uw = App.SessionSettings.EzEnergyUwBase;
            double lw = App.SessionSettings.EzEnergyLwBase;
            double lt = App.SessionSettings.EzEnergyLtBase;
            HandleUpperToleranceInput(ref newVal, ref ut, ref uw, ref lw, ref lt);

            // update the ui
            ezenergyUpperToleranceEditor.Value = (decimal)newVal;
            App.SessionSettings.EzEnergyUtBase = ut;
            App.SessionSettings.EzEnergyUwBase = uw;
            App.SessionSettings.EzEnergyLwBase = lw;
            App.SessionSettings.EzEnergyLtBase = lt;
            //updating the chart lines
            upperToleranceEnergyLine.Value = (double)ezenergyUpperToleranceEditor.Value;
            ezenergyUpperToleranceEditor.IsEnabled = false;
            ezenergyUpperToleranceEditor.IsEnabled = true;
        }
        /// <summary>
        /// Same pattern as the upper-tolerance handler, except the new value goes into lt and
        /// HandleLowerToleranceInput decides the result. The other three limits come from session
        /// settings. As in every energy handler, NewValue must box a decimal; any other type or
        /// null throws on unboxing.
        /// </summary>
        private void ezenergyLowerToleranceEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            double newVal = (double)(decimal)e.NewValue;
            var ut = App.SessionSettings.EzEnergyUtBase;
            var uw = App.SessionSettings.EzEnergyUwBase;
            var lw = App.SessionSettings.EzEnergyLwBase;
            var lt = newVal;
            HandleLowerToleranceInput(ref newVal, ref ut, ref uw, ref lw, ref lt);
            ezenergyLowerToleranceEditor.Value = (decimal)newVal;
            App.SessionSettings.EzEnergyUtBase = ut;
            App.SessionSettings.EzEnergyUwBase = uw;
            App.SessionSettings.EzEnergyLwBase = lw;
            App.SessionSettings.EzEnergyLtBase = lt;
            //updating the chart lines
            lowerTolerenceEnergyLine.Value = (double)ezenergyLowerToleranceEditor.Value;
        }
        /// <summary>
        /// The new value becomes uw before HandleUpperWarningInput runs. Only upper warning can
        /// change here; the other three limits are written back as they were read.
        /// </summary>
        private void ezenergyUpperWarningToleranceEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            double newVal = (double)(decimal)e.NewValue;
            var ut = App.SessionSettings.EzEnergyUtBase;
            var uw = newVal;
            var lw = App.SessionSettings.EzEnergyLwBase;
            var lt = App.SessionSettings.EzEnergyLtBase;
            HandleUpperWarningInput(ref newVal, ref ut, ref uw, ref lw, ref lt);
            ezenergyUpperWarningToleranceEditor.Value = (decimal)newVal;
            App.SessionSettings.EzEnergyUtBase = ut;
            App.SessionSettings.EzEnergyUwBase = uw;
            App.SessionSettings.EzEnergyLwBase = lw;
            App.SessionSettings.EzEnergyLtBase = lt;
            //updating the chart lines
            upperWarningEnergyLine.Value = (double)ezenergyUpperWarningToleranceEditor.Value;
        }
        /// <summary>
        /// Max angle is stored directly, with no range check and no chart update in this handler.
        /// </summary>
        private void ezenergyMaxAngleEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            App.SessionSettings.EzEnergyMaBase = (double)(decimal)e.NewValue;
        }
        /// <summary>
        /// Mirror of the upper-warning handler: only lower warning can change, and the other limits
        /// are written back unchanged.
        /// </summary>
        private void ezenergyLowerWarningToleranceEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            double newVal = (double)(decimal)e.NewValue;
            var ut = App.SessionSettings.EzEnergyUtBase;
            var uw = App.SessionSettings.EzEnergyUwBase;
            var lw = newVal;
            var lt = App.SessionSettings.EzEnergyLtBase;
            HandleLowerWarningInput(ref newVal, ref ut, ref uw, ref lw, ref lt);

            ezenergyLowerWarningToleranceEditor.Value = (decimal)newVal;
            App.SessionSettings.EzEnergyUtBase = ut;
            App.SessionSettings.EzEnergyUwBase = uw;
            App.SessionSettings.EzEnergyLwBase = lw;
            App.SessionSettings.EzEnergyLtBase = lt;
            //updating the chart lines
            lowerWarningEnergyLine.Value = (double)ezenergyLowerWarningToleranceEditor.Value;
        }
        /// <summary>
        /// Gap tolerance is stored with no range check, and the energy chart is recomputed.
        /// </summary>
        private void ezenergyGapToleranceEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            App.SessionSettings.EzEnergyGtBase = (double)(decimal)e.NewValue;
            UpdateEnergyChartLines();
        }
        /// <summary>
        /// Caps the radius at 9.99. An entry of 12.5 is stored as 9.99, and the editor is set to
        /// decimal 999 with scale 2, which is 9.99. There is no lower bound here.
        /// </summary>
        private void ezenergyRadiusEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            double newVal = (double)(decimal)e.NewValue;
            if (newVal > 9.99)
            {
                newVal = 9.99;
                ezenergyRadiusEditor.Value = new decimal(999, 0, 0, false, 2);
            }
            App.SessionSettings.EzEnergyRaBase = newVal;
        }
        /// <summary>
        /// Formats the radius with two decimals and a metre suffix; setting Handled makes the
        /// editor use this text.
        /// </summary>
        private void ezenergyRadiusEditor_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            e.DisplayText = string.Format("{0:n2} {1}", e.EditValue, " m");
            e.Handled = true;
        }
        /// <summary>
        /// Caps the value at 99.99 the same way, as 9999 with scale 2, and stores it in
        /// EzEnergyMmAngleBase, which the connect path sends through SetAngleforSpeed.
        /// </summary>
        private void ezenergyMultimodeEditor_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            double newVal = (double)(decimal)e.NewValue;
            if (newVal > 99.99)
            {
                newVal = 99.99;
                ezEnergyMultimodeEditor.Value = new decimal(9999, 0, 0, false, 2);
            }
            App.SessionSettings.EzEnergyMmAngleBase = newVal;
        }
        private void ezenergyMultimodeEditor_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            if (Convert.ToDouble(e.EditValue) < 0)
            {
                e.EditValue = 0.ToString();
            }
            e.DisplayText = string.Format("{0:n2} {1}", e.EditValue, '\U000000B0');
            e.Handled = true;
        }
        /// <summary>
        /// Picks the unit suffix from the session's SpeedUnits. For any other unit, DisplayText is
        /// left as the editor set it, but Handled is still true. Feet values are rounded to two
        /// places before formatting, while Mm and M rely on the n2 format alone.
        /// </summary>
        private void ezspeedToleranceEditor_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            decimal roundoff = Convert.ToDecimal(e.EditValue);
            roundoff = (roundoff * 100) / 100;
            switch (App.SessionSettings.SpeedUnits)
            {
                case UnitsOfMeasurement.Mm:
                    e.DisplayText = string.Format("{0:n2} {1}", roundoff, " mm/s");
                    break;
                case UnitsOfMeasurement.M:
                    e.DisplayText = string.Format("{0:n2} {1}", roundoff, " m/s");
                    break;
                case UnitsOfMeasurement.Feet:
                    e.DisplayText = string.Format("{0:n2} {1}", Math.Round(roundoff, 2), " ft/s");
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Applies an edited upper tolerance to the four limits passed by ref. A value above the
        /// current upper tolerance simply raises it, and one below the lower tolerance reverts
        /// newVal to the current upper tolerance. Otherwise, upper and lower warning are lowered
        /// wherever they exceed the new value. Example with ut 10, uw 8, lw 4, lt 2: 12 gives ut
        /// 12; 1 reverts to 10; 6 gives ut 6, uw 6, lw 4; 3 gives ut 3, uw 3, lw 3.
        /// </summary>
        private void HandleUpperToleranceInput(ref double newVal, ref double upperTolerance, ref double upperWarning, ref double lowerWarning, ref double lowerTolerance)
        {
            if (newVal > upperTolerance)
            {
                upperTolerance = newVal;
            }
            else if (newVal < lowerTolerance)
            {
                // revert to original value
                newVal = upperTolerance;
            }
            else
            {
                if (newVal < upperWarning) upperWarning = newVal;
                if (newVal < lowerWarning) lowerWarning = newVal;
                upperTolerance = newVal;
            }
        }

        /// <summary>
        /// Accepts a new upper warning only if it is no higher than upper tolerance and no lower
        /// than lower warning or lower tolerance; otherwise newVal reverts to the current upper
        /// warning. With ut 10, lw 4 and lt 2, 7 is accepted while 11 and 3 revert. No other limit
        /// is ever changed.
        /// </summary>
        private void HandleUpperWarningInput(ref double newVal, ref double upperTolerance, ref double upperWarning, ref double lowerWarning, ref double lowerTolerance)
        {
            if (newVal > upperTolerance || newVal < lowerWarning || newVal < lowerTolerance)
            {
                // revert to original value
                newVal = upperWarning;
            }
            else
            {
                upperWarning = newVal;
            }
        }

        /// <summary>
        /// Accepts a new lower warning only if it is no higher than upper tolerance or upper
        /// warning and no lower than lower tolerance; otherwise newVal reverts to the current lower
        /// warning. With ut 10, uw 8 and lt 2, 5 is accepted while 9 and 1 revert.
        /// </summary>
        private void HandleLowerWarningInput(ref double newVal, ref double upperTolerance, ref double upperWarning, ref double lowerWarning, ref double lowerTolerance)
        {
            if (newVal > upperTolerance || newVal > upperWarning || newVal < lowerTolerance)
            {
                // revert to original value
                newVal = lowerWarning;
            }
            else
            {
                lowerWarning = newVal;
            }
        }

        /// <summary>
        /// Mirror of HandleUpperToleranceInput for the lower end. A value below the current lower
        /// tolerance lowers it, and one above the upper tolerance reverts. Otherwise, upper and
        /// lower warning are raised wherever they sit below the new value. With ut 10, uw 8, lw 4,
        /// lt 2: 1 gives lt 1; 11 reverts to 2; 5 gives lt 5, lw 5, uw 8; 9 gives lt 9, lw 9, uw 9.
        /// </summary>
        private void HandleLowerToleranceInput(ref double newVal, ref double upperTolerance, ref double upperWarning, ref double lowerWarning, ref double lowerTolerance)
        {
            if (newVal < lowerTolerance)
            {
                lowerTolerance = newVal;
            }
            else if (newVal > upperTolerance)
            {
                // revert to orginal value
                newVal = lowerTolerance;
            }
            else
            {
                if (newVal > upperWarning) upperWarning = newVal;
                if (newVal > lowerWarning) lowerWarning = newVal;
                lowerTolerance = newVal;
            }
        }

        /// <summary>
        /// Energy limits are shown with two decimals and a J suffix; a negative value is shown
        /// through the string "0".
        /// </summary>
        private void ezenergyToleranceEditor_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            if (Convert.ToDouble(e.EditValue) < 0)
            {
                e.EditValue = 0.ToString();
            }
            e.DisplayText = string.Format("{0:n2} {1}", e.EditValue, "J");
            e.Handled = true;
        }

        /// <summary>
        /// Formatted the same way as the multimode angle, but without the negative-value check.
        /// </summary>
        private void ezenergyMaxAngleEditor_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            e.DisplayText = string.Format("{0:n2} {1}", e.EditValue, '\U000000B0');
            e.Handled = true;
        }
        /// <summary>
        /// Applies the session's EZPressureMode to every pressure device, whatever its status, but
        /// calls ConfigureDevice only for initialized ones, each behind a splash screen held for
        /// one second. Devices are handled one after another, so three initialized devices take
        /// about three seconds. The mode is read from session settings, not from the combo box.
        /// </summary>
        private async void ezpressureModeCombobox_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            foreach (var device in mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZPressure))
            {
                mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZPressureMode);
                if (device.Status == InitializationStatus.Initialized)
                {
                    EnableSplashScreen(true);
                    mainViewModel.Connect.Select(device).ConfigureDevice();
                    await Task.Delay(1000);
                    EnableSplashScreen(false);
                }
            }
        }

    }
}
