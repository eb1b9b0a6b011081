/*
 * Sets which ribbon buttons, tabs and editors of the main window are enabled, based on the
 * licensed features in listLicTypes. It also picks and displays the active location, keeps track
 * of the energy charts' manual axis ranges, moves keyboard focus through the device settings, and
 * pushes edited EZEnergy settings to the devices. SetUiPrivileges shows the splash and calls
 * LoadAuditCore to apply a base enabled state. It then re-enables extra controls for each licensed
 * feature and hides the splash. The LostFocus handlers clamp a session value, send it to each
 * initialized EZEnergy device, and then restore focus to the element recorded for
 * devicesSettingsTab.
 */
namespace Audit
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Charts;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Ribbon;
    using EZMetrology.DRM;
    using EZMetrology.EZAnything;
    using EZMetrology.EZAnything.Data;
    using EZMetrology.EZAnything.Data.Models;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {

        /// <summary>
        /// Order matters here. LoadAuditCore disables the vehicle controls, and the AuditCMM block
        /// then enables them again. Running the feature blocks first would let the base state undo
        /// them. Because this is async void, a caller cannot await it and never sees its
        /// exceptions.
        /// </summary>
        private async void SetUiPrivileges()
        {

            lmnop += 1;

            // The await hands control back to the dispatcher for one second, so the splash can
            // render. Everything after it resumes on the window's thread.
            EnableSplashScreen(true);
            await Task.Delay(1000);

            // In the demo build, the licence list is cut down to BaseAudit alone. The AuditCMM,
            // ExportMeasurement and MultiDevices checks below then fail, and the
            // placeholder-vehicle branch runs.
            if (App.SessionSettings.SoftwareType == AuditFeature.AuditDemo)
            {
                this.listLicTypes.Clear();
                this.listLicTypes.Add(AuditFeature.BaseAudit);
            }

            // Clears the viewed flag on the current active location and sets the base enabled
            // state. This happens before any licence block changes a control.
            LoadAuditCore();

            // With AuditCMM, the vehicle controls come back and a real location is shown as
            // active. Saved grid and dock layouts are restored only in this branch.
            if (listLicTypes.Contains(AuditFeature.AuditCMM))
            {
                createVehicleButton.IsEnabled = true;
                exportVehiclesButton.IsEnabled = true;
                barcodeReaderButton.IsEnabled = true;
                VehicleSelection.IsEnabled = true;
                ToggleshowActiveOnlyButton.IsEnabled = true;
                viewNoneButton.IsEnabled = true;
                viewAllButton.IsEnabled = true;
                ManageVehicles.IsEnabled = true;
                ToggleActiveVehicleViewButton.IsEnabled = true;
                ToggleVehiclesViewButton.IsEnabled = true;

                // If some locations are already active, the first active one in list order is
                // used. Its vehicle name, its location name and the matching image fill the active
                // door panel, and the measurements are filtered to it.
                if (this.mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive))
                {
                    var ActiveDoor = this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name;
                    var activeLocation = this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault();
                    activeLocation.IsViewed = true;
                    await this.mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(activeLocation);
                    ActiveDoorVehicle.Text = this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Vehicle.Name.ToString();
                    ActiveDoorLocation.Text = ActiveDoor.ToString();
                    ActiveDoorImage.Source = this.FindRightImage(ActiveDoor);                             
                }
                else if (this.mainViewModel.LocationViewModel.Locations.Any())
                {
                    this.mainViewModel.LocationViewModel.Locations.FirstOrDefault().IsActive = true;
                    var ActiveDoor = this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name;
                    var activeLocation = this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault();
                    activeLocation.IsViewed = true;

                    await this.mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(activeLocation);
                    this.ActiveDoorVehicle.Text = this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Vehicle.Name.ToString();
                    this.ActiveDoorLocation.Text = ActiveDoor.ToString();
                    ActiveDoorImage.Source = this.FindRightImage(ActiveDoor);
                }

                // Each saved layout file is optional. A missing file leaves that grid or the dock
                // manager with whatever layout it already has.
                if (File.Exists(this.locationGridLayoutPath))
                {
                    new GridControlLayoutSavior().LoadSavedLayout(this.locationsGrid, this.locationGridLayoutPath);
                }

                if (File.Exists(this.dockLayoutPath))
                {
                    this.dockManager.RestoreLayoutFromXml(this.dockLayoutPath);
                }

                if (File.Exists(this.measurementGridLayoutPath))
                {
                    new GridControlLayoutSavior().LoadSavedLayout(this.measurementGrid, this.measurementGridLayoutPath);
                }
            }

            else
            {
                // Without AuditCMM, all measurements are grouped under one placeholder vehicle.
                // This check creates that placeholder only when no location already belongs to a
                // vehicle named "Unassigned Vehicle", so repeated calls do not add copies.
                if(!(this.mainViewModel.LocationViewModel.Locations.Any(l => l.Vehicle.Name == "Unassigned Vehicle")))
                {
                    mainViewModel.LocationViewModel.CreateVehicle("Unassigned Door", "", "Unassigned Vehicle", "", true);
                }

                // Every location is deactivated, and then each one named "Unassigned Door" is
                // activated. If several locations share that name, all of them end up active.
                foreach (Location loc in this.mainViewModel.LocationViewModel.Locations)
                {
                    loc.IsActive = false;
                    if (loc.Name == "Unassigned Door")
                        loc.IsActive = true;
                }

                this.ActiveDoorVehicle.Text = "Unassigned Vehicle";
                this.ActiveDoorLocation.Text = "Unassigned Door";
                // "Unassigned Door" matches none of FindRightImage's names, so this always shows
                // the NoDoor image.
                ActiveDoorImage.Source = this.FindRightImage(this.ActiveDoorLocation.Text);
                // The filtered list receives every complete measurement, unfiltered by location.
                // The graphs get each set's Measurements flattened into one list.
                // ShowActiveDoorOnlyInGraph is turned off first, so the graph setting matches this
                // all-locations view.
                this.mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.AddRange(this.mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements);
                App.SessionSettings.ShowActiveDoorOnlyInGraph = false;
                this.mainViewModel.CompleteMeasurementsViewModel.AddMeasurementsToGraphs(
                this.mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.SelectMany(m => m.Measurements).ToList());
                mainViewModel.LocationViewModel.ViewAllLocations();
            }

            // LoadAuditCore already sets these four controls to enabled. This block sets them to
            // enabled again.
            if (listLicTypes.Contains(AuditFeature.ExportMeasurement))
            {
                exportCurrnetGraphCsvButton.IsEnabled = true;
                exportCurrnetGraphExcelButton.IsEnabled = true;
                this.energyCurveGraphTab.IsEnabled = true;
                this.pressureCurveGraphTab.IsEnabled = true;
            }

            // LoadAuditCore always disables this button, so it is enabled only when MultiDevices
            // is licensed.
            if (listLicTypes.Contains(AuditFeature.MultiDevices))
            {
                connectAllDevicesButton.IsEnabled = true;
            }

            // The splash is hidden only after the toggle buttons are updated.
            // CheckActiveDoorLocation runs last, after the splash is gone.
            this.UpdateToggleButtons();
            EnableSplashScreen(false);
            CheckActiveDoorLocation();
        }

        /// <summary>
        /// Sets the base enabled state that every licence level starts from. Device search,
        /// settings, measurement, export and layout controls are enabled. Vehicle, barcode, record,
        /// download and connect-all controls are disabled. If a location is active, the first
        /// active one is marked not viewed and ViewNoLocations runs before any control changes.
        /// SetUiPrivileges later marks the chosen active location as viewed again.
        /// </summary>
        private void LoadAuditCore()
        {
            if(this.mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive))
            {
                this.mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().IsViewed = false;
                ViewNoLocations();
            }

            this.devicesSettingsTab.IsEnabled = true;
            this.searchForDevicesButton.IsEnabled = true;
            this.addWifiDeviceButton.IsEnabled = true;
            this.removeselected.IsEnabled = true;
            this.connectAllDevicesButton.IsEnabled = false;
            this.barcodeReaderButton.IsEnabled = false;
            this.createVehicleButton.IsEnabled = false;
            this.downloadDataButton.IsEnabled = false;
            this.recordDataButton.IsEnabled = false;
            this.toggleSessionButton.IsEnabled = true;
            this.exportVehiclesButton.IsEnabled = false;
            this.exportMeasurementsButton.IsEnabled = true;
            this.exportCurrentGraphPngButton.IsEnabled = true;
            this.exportCurrnetGraphCsvButton.IsEnabled = true;
            this.exportCurrnetGraphExcelButton.IsEnabled = true;
            this.VehicleSelection.IsEnabled = false;
            this.ToggleshowActiveOnlyButton.IsEnabled = false;
            this.viewNoneButton.IsEnabled = false;
            this.viewAllButton.IsEnabled = false;
            this.ManageVehicles.IsEnabled = false;
            this.MeasurementSelection.IsEnabled = true;
            this.managemeasurmentsbtn.IsEnabled = true;
            this.ToggleAutoUpdateMeasurementsButton.IsEnabled = true;
            this.ToggleDevicesViewButton.IsEnabled = true;
            this.ToggleMeasurementsViewButton.IsEnabled = true;
            this.ToggleGraphsViewButton.IsEnabled = true;
            this.setDefaultLayoutButton.IsEnabled = true;
            this.ToggleVehiclesViewButton.IsEnabled = false;
            this.ToggleActiveVehicleViewButton.IsEnabled = false;
            this.softwareButton.IsEnabled = true;
            this.generalGrid.IsEnabled = true;
            this.energyCurveGraphTab.IsEnabled = true;
            this.pressureCurveGraphTab.IsEnabled = true;
            this.ezpressureSettingsGrid.IsEnabled = true;
            this.ezenergySettingsGrid.IsEnabled = true;
            this.ezspeedSettingsGrid.IsEnabled = true;

            // The barcode button was just disabled above. Unchecking it here means it is never
            // left checked on a control the user cannot click. ResetLayout runs last, after all
            // enabled states are set.
            if (this.barcodeReaderButton.IsChecked == true)
                this.barcodeReaderButton.IsChecked = false;
            this.ResetLayout();
        }

        /// <summary>
        /// Maps a location name to its bundled picture using exact, case-sensitive string matches.
        /// For example, "Left Front Door" gives FrontLeftDoor, "Default Door" gives carbutton, and
        /// "left front door" or any unlisted name falls through to NoDoor. Each call builds a new
        /// ImageSource from the resource bitmap.
        /// </summary>
        private ImageSource FindRightImage(string q)
        {
            if (q == "Left Front Door")
            {
                return ToImageSource(Properties.Resources.FrontLeftDoor);
            }
            else if (q == "Left Rear Door")
            {
                return ToImageSource(Properties.Resources.RearLeftDoor);
            }
            else if (q == "Right Front Door")
            {
                return ToImageSource(Properties.Resources.FrontRightDoor);
            }
            else if (q == "Right Rear Door")
            {
                return ToImageSource(Properties.Resources.RearRightDoor);
            }
            else if (q == "Trunk")
            {
                return ToImageSource(Properties.Resources.Trunk);
            }
            else if (q == "Hood")
            {
                return ToImageSource(Properties.Resources.Hood);
            }
            else if (q == "Left Front Window")
            {
                return ToImageSource(Properties.Resources.FrontLeftWindow);
            }
            else if (q == "Left Rear Window")
            {
                return ToImageSource(Properties.Resources.RearLeftWindow);
            }
            else if (q == "Right Front Window")
            {
                return ToImageSource(Properties.Resources.FrontRightWindow);
            }
            else if (q == "Right Rear Window")
            {
                return ToImageSource(Properties.Resources.RearRightWindow);
            }
            else if(q == "Default Door")
            {
                return ToImageSource(Properties.Resources.carbutton);
            }
            else
            {
                return ToImageSource(Properties.Resources.NoDoor);
            }
        }

        /// <summary>
        /// Native GDI call that frees the bitmap handle created by GetHbitmap. The garbage
        /// collector does not release that handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Copies a resource bitmap into a BitmapSource and deletes the GDI bitmap handle the copy
        /// was made from, which GetHbitmap leaves to the caller.
        /// </summary>
        private static ImageSource ToImageSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            // Int32Rect.Empty copies the whole bitmap, and passing IntPtr.Zero means no palette is
            // supplied. The copy does not depend on hBitmap, so the handle can be deleted right
            // after.
            var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            return source;
        }

        /// <summary>
        /// The cast to int truncates the editor's decimal value, so 4.7 is stored as a
        /// moving-average window of 4. The two average curves are recalculated one after the other,
        /// and only then are the charts redrawn. On the energy diagram, the ranges saved by the
        /// scroll and zoom handlers are set first, and then both axes are switched to automatic
        /// range.
        /// </summary>
        private async void averageForceSpeedEditor_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            App.SessionSettings.MovingAverageForceSpeed = (int)averageForceSpeedEditor.Value;
            await this.mainViewModel.CompleteMeasurementsViewModel.CalcEnergyAverageCurveAsync();
            await this.mainViewModel.CompleteMeasurementsViewModel.CalcEnergyAngleAverageCurveAsync();

            Application.Current.Dispatcher.Invoke(() =>
                  {
                      this.UpdateCharts();
                      this.graphTabControl.SelectedItem = this.energyCurveGraphTab;
                      this.energyForceDiagram.ActualAxisX.ActualVisualRange.SetMinMaxValues(this.xAxisRangeMin, this.xAxisRangeMax);
                      this.energyForceDiagram.ActualAxisY.ActualVisualRange.SetMinMaxValues(this.yAxisRangeMin, this.yAxisRangeMax);
                      this.energyForceDiagram.ActualAxisX.ActualVisualRange.SetAuto();
                      this.energyForceDiagram.ActualAxisY.ActualVisualRange.SetAuto();
                  });
        }

        /// <summary>
        /// Automatic range changes are ignored, so the saved fields keep the last range from a user
        /// scroll. The range recorded is the one from before the scroll, taken from OldXRange and
        /// OldYRange.
        /// </summary>
        private void energyForceDiagram_Scroll(object sender, XYDiagram2DScrollEventArgs e)
        {
            if (e.Type != XYDiagram2DScrollEventType.AutoRanged)
            {
                this.xAxisRangeMax = e.OldXRange.Max;
                this.xAxisRangeMin = e.OldXRange.Min;

                this.yAxisRangeMax = e.OldYRange.Max;
                this.yAxisRangeMin = e.OldYRange.Min;
            }
        }

        /// <summary>
        /// Same rule as the scroll handler: only non-automatic zooms overwrite the saved ranges,
        /// and the range before the zoom is the one stored.
        /// </summary>
        private void energyForceDiagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
        {
            if (e.Type != XYDiagram2DZoomEventType.AutoRanged)
            {
                this.xAxisRangeMax = e.OldXRange.Max;
                this.xAxisRangeMin = e.OldXRange.Min;

                this.yAxisRangeMax = e.OldYRange.Max;
                this.yAxisRangeMin = e.OldYRange.Min;
            }
        }

        /// <summary>
        /// Keeps the angle diagram's last manual ranges in their own fields, separate from the
        /// energy diagram's fields.
        /// </summary>
        private void energyAngleForceDiagram_Scroll(object sender, XYDiagram2DScrollEventArgs e)
        {
            if (e.Type != XYDiagram2DScrollEventType.AutoRanged)
            {
                this.anglexAxisRangeMax = e.OldXRange.Max;
                this.anglexAxisRangeMin = e.OldXRange.Min;

                this.angleyAxisRangeMax = e.OldYRange.Max;
                this.angleyAxisRangeMin = e.OldYRange.Min;
            }

        }

        /// <summary>
        /// The zoom counterpart for the angle diagram. Automatic range changes are skipped, and the
        /// range from before the zoom is stored.
        /// </summary>
        private void energyAngleForceDiagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
        {
            if (e.Type != XYDiagram2DZoomEventType.AutoRanged)
            {
                this.anglexAxisRangeMax = e.OldXRange.Max;
                this.anglexAxisRangeMin = e.OldXRange.Min;

                this.angleyAxisRangeMax = e.OldYRange.Max;
                this.angleyAxisRangeMin = e.OldYRange.Min;
            }

        }

        /// <summary>
        /// An indeterminate (null) checkbox state is stored as false. The settings visibility is
        /// then reapplied from the new value.
        /// </summary>
        private void hideSettingsCheckbox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            App.SessionSettings.HideDeviceSettings = this.hideSettingsCheckbox.IsChecked.GetValueOrDefault(false);
            this.ToggleSettingsVisibility();
        }

        /// <summary>
        /// Cuts the spin editor's value to two decimals by truncating toward zero. For example,
        /// 3.14159 becomes 3.14 and -1.239 becomes -1.23. If the sender is not a SpinEdit, or the
        /// step throws, the exception is ignored and the value is left as it was.
        /// </summary>
        private void EditArrows_click(object sender, EventArgs e)
        {
            try
            {
                var currentEditor = (SpinEdit)sender;
                currentEditor.Value = Math.Truncate(100M * currentEditor.Value) / 100M;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter behaves like Tab inside spin editor text boxes.
        /// </summary>
        private void SpinEditTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MoveToNextElement(e);
            }
         }

        /// <summary>
        /// Moves focus to the next element in tab order from whatever has keyboard focus. The key
        /// is marked handled only when focus actually moved, so a failed move lets Enter carry on
        /// to other handlers.
        /// </summary>
        private void MoveToNextElement(KeyEventArgs e)
        {
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;

            if (elementWithFocus != null)
            {
                if (elementWithFocus.MoveFocus(request))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Enter opens the combo box's dropdown instead of moving focus.
        /// </summary>
        private void ComboBoxEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((ComboBoxEdit)sender).ShowPopup();
            }
        }
        /// <summary>
        /// Moves focus on from the element recorded as logically focused within
        /// devicesSettingsTab's focus scope. If nothing is recorded, it does nothing.
        /// </summary>
        private void SetFocusedElementCB()
        {
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement currentFocus = (UIElement)FocusManager.GetFocusedElement(devicesSettingsTab);
            if (currentFocus != null)
                currentFocus.MoveFocus(request);
        }
        /// <summary>
        /// Records the element that currently has keyboard focus as devicesSettingsTab's logical
        /// focus. SetFocusedElement and SetFocusedElementCB read this recorded element. Marking the
        /// event handled stops it from routing on to outer handlers.
        /// </summary>
        private void DeviceSettingsItems_GotFocus(object sender, RoutedEventArgs e)
        {
            UIElement c = Keyboard.FocusedElement as UIElement;
            FocusManager.SetFocusedElement(devicesSettingsTab, c);
            e.Handled = true;
        }

        /// <summary>
        /// Refocuses the recorded element only when it differs from the one stored in
        /// lastRefocusedElement, so repeated calls do not refocus the same element.
        /// </summary>
        private void SetFocusedElement()
        {
            IInputElement currentFocus = FocusManager.GetFocusedElement(devicesSettingsTab);
            // The null check keeps a null recorded element from overwriting lastRefocusedElement.
            if (this.lastRefocusedElement != currentFocus && currentFocus != null)
            {
                this.lastRefocusedElement = currentFocus;
                currentFocus.Focus();
            }
        }

        /// <summary>
        /// When the closed popup's selected item value has the same text as the edit value, focus
        /// moves to the next element. A null value makes ToString throw. That exception is ignored,
        /// so focus stays where it is.
        /// </summary>
        private void ComboBoxEdit_PopupClosed(object sender, ClosePopupEventArgs e)
        {
            try
            {
                if (((ComboBoxEdit)sender).SelectedItemValue.ToString() == ((ComboBoxEdit)sender).EditValue.ToString())
                {
                    SetFocusedElementCB();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clamps the max angle to 0..99.99 on both the setting and the editor, then sends it to
        /// each connected EZEnergy device. Devices are updated one at a time, each followed by a 500
        /// ms wait under the splash. With no connected EZEnergy, only the clamp and the chart line
        /// change.
        /// </summary>
        private async void ezenergyMaxAngleEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // The clamp reads and writes the session setting. The editor is rewritten only when
            // the value is out of range. For example, 120 becomes 99.99 in both places.
            var currentValue = App.SessionSettings.EzEnergyMaBase;

            if (currentValue > 99.99)
            {
                currentValue = 99.99;
                ezenergyMaxAngleEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyMaBase = currentValue;
            }
            else if (currentValue < 0)
            {
                currentValue = 0;
                ezenergyMaxAngleEditor.Value = 0.0M;
                App.SessionSettings.EzEnergyMaBase = currentValue;
            }

            foreach (var device in this.mainViewModel.Connect.Devices)
            {
                // Devices that are not initialized, and devices of other types, are skipped. With
                // several EZEnergy devices, each one gets its own splash cycle and 500 ms wait,
                // one after the other.
                if (device.Status == InitializationStatus.Initialized && device.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy)
                {
                    // The max angle is set before SendTolerances, so the tolerances sent to the
                    // device include the new value.
                    this.mainViewModel.Connect.Select(device).SetMaxAngle(App.SessionSettings.EzEnergyMaBase);

                    EnableSplashScreen(true);
                    this.mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // Focus is restored only after every device has been updated. The chart's max angle
            // line is then moved to the clamped setting.
            SetFocusedElement();
            this.maxAngleEnergyLine.Value = App.SessionSettings.EzEnergyMaBase;
        }

        /// <summary>
        /// The multimode angle setting is clamped to 0..99.99 and then sent to each connected
        /// EZEnergy device, one at a time with a 500 ms wait each.
        /// </summary>
        private async void ezenergyMultimodeEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clamps the session value, not the editor's text. The editor is updated only when
            // clamping happens, so 150 is shown as 99.99.
            var currentValue = App.SessionSettings.EzEnergyMmAngleBase;

            if (currentValue > 99.99)
            {
                currentValue = 99.99;
                ezEnergyMultimodeEditor.Value = 99.99M;
                App.SessionSettings.EzEnergyMmAngleBase = currentValue;
            }
            else if (currentValue < 0)
            {
                currentValue = 0;
                ezEnergyMultimodeEditor.Value = 0.0M;
                App.SessionSettings.EzEnergyMmAngleBase = currentValue;
            }

            foreach (var device in this.mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy)
                {
                    // The angle is set on the device before its tolerances are sent.
                    this.mainViewModel.Connect.Select(device).SetAngleforSpeed(App.SessionSettings.EzEnergyMmAngleBase);
                    EnableSplashScreen(true);
                    this.mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }
            }
            // The measurement grid is refreshed after all devices are updated, and focus is
            // restored afterwards.
            measurementGrid.RefreshData();
            SetFocusedElement();
        }

        /// <summary>
        /// The radius is clamped to 0..9.999. For example, 12.5 becomes 9.999 and -0.2 becomes 0.
        /// The result is then sent to each connected EZEnergy device.
        /// </summary>
        private async void ezenergyRadiusEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            var currentValue = App.SessionSettings.EzEnergyRaBase;

            if (currentValue > 9.999)
            {
                currentValue = 9.999;
                ezenergyRadiusEditor.Value = 9.999M;
                App.SessionSettings.EzEnergyRaBase = currentValue;
            }
            else if (currentValue < 0)
            {
                currentValue = 0;
                ezenergyRadiusEditor.Value = 0.0M;
                App.SessionSettings.EzEnergyRaBase = currentValue;
            }

            // Only initialized EZEnergy devices receive the radius. Each send is followed by a 500
            // ms wait under the splash.
            foreach (var device in this.mainViewModel.Connect.Devices)
            {
                if (device.Status == InitializationStatus.Initialized && device.Type == EZMetrology.EZAnything.Data.DeviceType.EZEnergy)
                {
                    this.mainViewModel.Connect.Select(device).SetRadiusofCurvature(App.SessionSettings.EzEnergyRaBase);
                    EnableSplashScreen(true);
                    this.mainViewModel.Connect.Select(device).SendTolerances(false);
                    await Task.Delay(500);
                    EnableSplashScreen(false);
                    Console.WriteLine(device.Name);
                }

            }
            // Here focus is restored before the grid refresh, the reverse of the multimode
            // handler's order.
            SetFocusedElement();
            measurementGrid.RefreshData();
        }
    }
}
