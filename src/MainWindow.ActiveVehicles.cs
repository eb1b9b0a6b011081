/*
 * Handles the main window's active-vehicle workflow along with a few ribbon and grid event
 * handlers. When a location row is selected, the handler does four things: it prunes locations
 * that have no vehicle, makes the chosen location and its vehicle the only active ones, and saves.
 * It then pushes the session's tolerance, unit and mode settings to every initialized device and,
 * when the DFV feature is licensed, drives the door display and activation. Finally it reconciles
 * which location is active, refreshes the active-door labels, view filter and grid, and updates
 * the title. Other handlers switch the theme, reset devices when the location list empties, toggle
 * a location's viewed flag to refilter the speed chart, and stop ribbon and grid context menus
 * from showing.
 */
using Audit.CustomDialogs;
using Audit.Converters;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using EZMetrology.DRM;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using Audit.Data.ViewModels;
using System.Windows.Media;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Audit
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        /// <summary>
        /// Walks the visual tree depth-first and lazily, yielding each matching child before any of
        /// that child's own matching descendants. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the theme picker as a modal dialog centred on this window, passing it the shared
        /// view model so the chosen theme is written back there.
        /// </summary>
        private void UserSettingsButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            ChangeTheme themeSettings = new ChangeTheme(mainViewModel);
            Window window = new Window()
            {
                Title = "Change Theme",
                Content = themeSettings,
                Width = 400,
                Height = 400,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.ShowDialog();
        }
        
        /// <summary>
        /// Applies the view model's selected theme to the window that contains this control.
        /// </summary>
        private void Theme_Changed(object sender, EventArgs e)
        {
            Theme guiTheme = mainViewModel.SelectedUserTheme;
            Window window = Window.GetWindow(this);
            ThemeManager.SetTheme(window, guiTheme);
            
        }

        /// <summary>
        /// The splash is shown first, and the 100 ms await returns control to the dispatcher so it
        /// can be drawn before the long run of synchronous work below.
        /// </summary>
        private async void ActiveVehicle_Selected(object sender, RoutedEventArgs e)
        {
            EnableSplashScreen(true);
            await Task.Delay(100);
            activecount++;
            Console.WriteLine("Active Selected" + activecount.ToString());
            // The clicked row's data item is read through the grid's RowData for the sender
            // element, then wrapped as an ExpLocation to become the view model's selection.
            Location SelectedLocation = (Location)RowData.GetRowData(sender as DependencyObject).Row;
            int RowNumber = RowData.GetRowData(sender as DependencyObject).RowHandle.Value;
            mainViewModel.LocationViewModel.SelectedLocation = new ExpLocation(SelectedLocation);
            ObservableCollection<Location> allLocations = mainViewModel.LocationViewModel.Locations;

            // Indices of locations with no vehicle are collected first and removed afterwards,
            // because the collection cannot be modified while it is being enumerated.
            int ind = 0;
            List<int> indval = new List<int>();

            foreach (var loc in allLocations)
            {
                if (loc.Vehicle == null)
                    indval.Add(ind);
                ind++;
            }

            // Removal runs from the highest index down so earlier removals do not shift the later
            // ones. For example, with indices 1 and 3, removing 3 first leaves index 1 still
            // pointing at the right item.
            foreach(int i in indval.OrderByDescending(x => x))
                mainViewModel.LocationViewModel.Locations.RemoveAt(i);

            // Clears the active flag on every active location in both lists, and on its vehicle,
            // so that only the new selection ends up active.
            foreach (Location l in mainViewModel.LocationViewModel.Locations.Where(l => l.IsActive))
            {
                l.IsActive = false;
                l.Vehicle.IsActive = false;
            }
            foreach (ExpLocation l in mainViewModel.LocationViewModel.ExpLocations.Where(l => l.IsActive))
            {
                l.IsActive = false;
                l.Vehicle.IsActive = false;
            }

            // Activates the selected vehicle, then the Location whose Id matches the selection, if
            // there is one.
            if (!mainViewModel.LocationViewModel.SelectedLocation.Vehicle.IsActive)
            {
                mainViewModel.LocationViewModel.SelectedLocation.Vehicle.IsActive = true;
                var currentLocationToActivate = mainViewModel.LocationViewModel.Locations.Where(x => x.Id == mainViewModel.LocationViewModel.SelectedLocation.Id).FirstOrDefault();
                if (currentLocationToActivate != null)
                    currentLocationToActivate.IsActive = true;
            }

            // Persists the new active state before the devices are reconfigured.
            mainViewModel.SaveDatabase();


            // Each initialized device is configured according to its type. The door logic further
            // down also runs once per device inside this loop.
            foreach (EZSimpleDevice device in mainViewModel.Connect.Devices.Where(m => m.Status == InitializationStatus.Initialized))
            {
                if (device.Type == DeviceType.EZSpeed)
                {
                    double EzSpeedUpperTolerance = App.SessionSettings.ActualEzSpeedUpperTolerance;
                    // A value with a positive fractional part is truncated, not rounded, to two
                    // decimals before conversion. For example, 1.237 gives
                    // Math.Truncate(123.7)/100 = 1.23. A negative value has a negative remainder,
                    // so it skips this step, and a whole number passes through unchanged.
                    if (EzSpeedUpperTolerance % 1 > 0)
                    {
                        EzSpeedUpperTolerance = Math.Truncate(EzSpeedUpperTolerance * 100) / 100;
                    }
                    // The value is converted from the session's display speed units to base units
                    // before it is sent to the device. The same truncate-then-convert sequence is
                    // repeated below for each of the five limits.
                    EzSpeedUpperTolerance = UnitConverters.SpeedUnitsToBase(EzSpeedUpperTolerance, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperTolerance(EzSpeedUpperTolerance);


                    double EzSpeedUpperWarning = App.SessionSettings.ActualEzSpeedUpperWarning;
                    if (EzSpeedUpperWarning % 1 > 0)
                    {
                        EzSpeedUpperWarning = Math.Truncate(EzSpeedUpperWarning * 100) / 100;
                    }
                    EzSpeedUpperWarning = UnitConverters.SpeedUnitsToBase(EzSpeedUpperWarning, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetUpperWarning(EzSpeedUpperWarning);


                    double EzSpeedLowerWarning = App.SessionSettings.ActualEzSpeedLowerWarning;
                    if (EzSpeedLowerWarning % 1 > 0)
                    {
                        EzSpeedLowerWarning = Math.Truncate(EzSpeedLowerWarning * 100) / 100;
                    }
                    EzSpeedLowerWarning = UnitConverters.SpeedUnitsToBase(EzSpeedLowerWarning, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerWarning(EzSpeedLowerWarning);

                    double EzSpeedLowerTolerance = App.SessionSettings.ActualEzSpeedLowerTolerance;
                    if (EzSpeedLowerTolerance % 1 > 0)
                    {
                        EzSpeedLowerTolerance = Math.Truncate(EzSpeedLowerTolerance * 100) / 100;
                    }
                    EzSpeedLowerTolerance = UnitConverters.SpeedUnitsToBase(EzSpeedLowerTolerance, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetLowerTolerance(EzSpeedLowerTolerance);

                    double EzSpeedGapTolerance = App.SessionSettings.ActualEzSpeedGapTolerance;
                    if (EzSpeedGapTolerance % 1 > 0)
                    {
                        EzSpeedGapTolerance = Math.Truncate(EzSpeedGapTolerance * 100) / 100;
                    }
                    EzSpeedGapTolerance = UnitConverters.SpeedUnitsToBase(EzSpeedGapTolerance, App.SessionSettings.SpeedUnits);
                    mainViewModel.Connect.Select(device).SetGapTolerance(EzSpeedGapTolerance);
                }
                else if (device.Type == DeviceType.EZEnergy)
                {
                    // Energy limits are sent as the stored base values, with no truncation or unit
                    // conversion.
                    mainViewModel.Connect.Select(device).SetUpperTolerance(App.SessionSettings.EzEnergyUtBase);
                    mainViewModel.Connect.Select(device).SetUpperWarning(App.SessionSettings.EzEnergyUwBase);
                    mainViewModel.Connect.Select(device).SetLowerWarning(App.SessionSettings.EzEnergyLwBase);
                    mainViewModel.Connect.Select(device).SetLowerTolerance(App.SessionSettings.EzEnergyLtBase);
                    mainViewModel.Connect.Select(device).SetGapTolerance(App.SessionSettings.EzEnergyGtBase);
                }
                else if (device.Type == DeviceType.EZPressure)
                {
                    // Pressure devices receive only the session's pressure units and mode, with no
                    // tolerances.
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.PressureUnits);
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZPressureMode);
                }


                // Door handling applies only when some location is active and the DFV feature is
                // licensed. The first active location's name chooses the door.
                if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive) && listLicTypes.Contains(AuditFeature.DFV))
                {
                    // Names that match none of the listed strings leave the door as None. Front
                    // and rear door and window names map to the same door position.
                    DoorLocation doorLocation = DoorLocation.None;
                    if ((mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Left Front Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Left Front Window")
                    {
                        doorLocation = DoorLocation.LeftFront;
                    }
                    else
                    if ((mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Left Rear Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Left Rear Window")
                    {
                        doorLocation = DoorLocation.LeftRear;
                    }
                    else
                    if ((mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Right Front Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Right Front Window")
                    {
                        doorLocation = DoorLocation.RightFront;
                    }
                    else
                    if ((mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Right Rear Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Right Rear Window")
                    {
                        doorLocation = DoorLocation.RightRear;
                    }
                    else
                    if ((mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name == "Trunk")
                    {
                        doorLocation = DoorLocation.Trunk;
                    }
                    EnableSplashScreen(true);
                    // Display and activation run as thread-pool tasks that are not awaited; the
                    // loop waits 4 s after starting the display and 8 s after the activation.
                    Task.Run(() => mainViewModel.Connect.Select(device).DisplayDoors(doorLocation));
                   await Task.Delay(4000);

                    Task.Run(() => mainViewModel.Connect.Select(device).ActivateDoor(doorLocation));
                    await Task.Delay(8000);
                    // After the waits, the device is bound to the first active location.
                    device.Location = mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault();
                    EnableSplashScreen(false);
                }
            }


            // In DFV mode, if nothing is active yet, an active location is restored from the
            // current selection or from an active ExpLocation.
            if (listLicTypes.Contains(AuditFeature.DFV))
            {
                if (!mainViewModel.LocationViewModel.Locations.Any(x => x.IsActive))
                {
                    if (!mainViewModel.LocationViewModel.ExpLocations.Any(x => x.IsActive))
                    {


                        // Matches on name, VIN and door together. First throws if no Location
                        // satisfies all three.
                        mainViewModel.LocationViewModel.Locations.Where(l => l.Name == mainViewModel.LocationViewModel.SelectedLocation.Name && l.Vehicle.Vin == mainViewModel.LocationViewModel.SelectedLocation.Vehicle.Vin && mainViewModel.LocationViewModel.SelectedLocation.Door == l.Door).First().IsActive = true;
                    }
                    else
                    {
                        // When an ExpLocation is still active, every Location with the same name
                        // and Id as that ExpLocation is activated.
                        ExpLocation selectedLocation = mainViewModel.LocationViewModel.ExpLocations.Where(x => x.IsActive).FirstOrDefault();
                        foreach (Location l in mainViewModel.LocationViewModel.Locations)
                        {
                            if (l.Name == selectedLocation.Name && l.Id == selectedLocation.Id)
                            {
                                l.IsActive = true;
                            }
                        }
                    }
                }


                // Deactivates the first location that is marked active while its vehicle is not.
                var tem = mainViewModel.LocationViewModel.Locations.Where(x => x.IsActive && !x.Vehicle.IsActive).FirstOrDefault();
                if ( tem != null)
                    tem.IsActive = false;

                // The labels and image are taken from the first active location, so an active
                // location with a vehicle must exist at this point.
                ActiveDoorVehicle.Text = (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Vehicle.Name.ToString();
                ActiveDoorLocation.Text = (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive)).FirstOrDefault().Name.ToString();
                ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);
                CheckActiveDoorLocation();
                EnableSplashScreen(true);
                await Task.Delay(1000);


                // Re-runs the handler for the current view mode so the location list is filtered
                // again. Any other mode value leaves the view unchanged.
                if (locationViewMode == "none")
                {
                    viewNoneButton_Click(sender, e);
                }

                else if (locationViewMode== "all")
                {
                    viewAllButton_Click(sender, e);
                }

                else if (locationViewMode == "active")
                {
                    viewActiveButton_Click(sender, e);
                }
                EnableSplashScreen(false);


            }
            // Refreshes the grid so it shows the changed active flags and any removed rows.
            locationsGrid.RefreshData();


            HideorShowGraphFromMeasurements();
            
            UpdateWindowTitle();
            EnableSplashScreen(false);
        }

        /// <summary>
        /// Acts only when the location list has become empty. It then clears the selection and,
        /// under DFV, resets each initialized device's door display and activation to None, with a
        /// 2 s pause between the two calls.
        /// </summary>
        private async void ActiveVehicle_Unselected(object sender, RoutedEventArgs e)
        {
            if (!mainViewModel.LocationViewModel.Locations.Any())
            {
                mainViewModel.LocationViewModel.SelectedLocation = null;
                if (listLicTypes.Contains(AuditFeature.DFV))
                {
                    foreach (EZSimpleDevice device in mainViewModel.Connect.Devices.Where(m => m.Status == InitializationStatus.Initialized))
                    {
                        mainViewModel.Connect.Select(device).DisplayDoors(DoorLocation.None);
                        await Task.Delay(2000);
                        mainViewModel.Connect.Select(device).ActivateDoor(DoorLocation.None);
                        device.Location = null;
                    }
                }
            }
        }
        /// <summary>
        /// Toggles the row's viewed flag, then refilters the measurements for that row.
        /// </summary>
        private async void IsViewed_Clicked(object sender, RoutedEventArgs e)
        {
            Location SelectedLocation = (Location)RowData.GetRowData(sender as DependencyObject).Row;
            int RowNumber = RowData.GetRowData(sender as DependencyObject).RowHandle.Value;
            SelectedLocation.IsViewed = !SelectedLocation.IsViewed;

            EnableSplashScreen(true);
            await Task.Delay(1500);
            // The row handle is used directly as an index into Locations, so it refers to the
            // clicked location only while the grid rows follow the collection's order.
            await mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(mainViewModel.LocationViewModel.Locations[RowNumber]);
            ((XYDiagram2D)ezSpeedChart.Diagram).ActualAxisX.ActualVisualRange.SetAuto();
            ((XYDiagram2D)ezSpeedChart.Diagram).ActualAxisY.ActualVisualRange.SetAuto();

            // The chart axes are reset to automatic ranges so the filtered data is fitted in view.
            EnableSplashScreen(false);
        }

        /// <summary>
        /// Empties the ribbon popup menu and closes it, so no popup content is shown. Any exception
        /// raised while closing is swallowed.
        /// </summary>
        private void RibbonPopupWindowShow(object sender, RibbonPopupMenuShowingEventArgs e)
        {
            e.Menu.Items.Clear();
            try
            {
                e.Menu.ClosePopup();
            }
            catch { }
        }

        /// <summary>
        /// Does the same for the grid's context menu: its items are cleared and the menu is closed,
        /// and any exception from closing is ignored.
        /// </summary>
        private void GridContextMenuShowing(object sender, ShowingMenuEventArgs e)
        {
            e.Menu.Items.Clear();
            try
            {
                e.Menu.Close();
            }
            catch { }
        }
    }
}
