/*
 * Reacts to connection events and sets up the main audit window. Ready events from the device
 * connection configure a device's mode, units and gap tolerance from session settings, or send the
 * active location's door to the device. The splash-screen methods show or hide a loading overlay,
 * marshalling to the UI thread, and disable the audit grid while it is up. During import, progress
 * events refresh the overlay's text and cancel button. SetupUi loads core data, binds grids and
 * charts to the view models, subscribes to their change events and brings connected devices into
 * line with the session settings.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using EZMetrology.DRM;
using Audit.Data;
using Audit.Data.Events;
using Audit.Data.ViewModels;
using Audit.Properties;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity.Validation;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Initialization Methods
        /// <summary>
        /// Handles two kinds of ready event. Device events configure the device just announced;
        /// Location events tell the device which door the active location maps to. In both cases
        /// the selection read at the start is passed back to Select at the end.
        /// </summary>
        private void Connect_Ready(object sender, ReadyEventArgs e)
        {
            if (e.Type == ReadyType.Device)
            {
                // Captured before Select(e.Device) so that the selection in place when the event
                // arrived can be restored afterwards.
                ObservableCollection<EZSimpleDevice> previousSelection = mainViewModel.Connect.DevicesSelected;
                if (e.Device.Type == DeviceType.EZEnergy)
                {
                    // Select returns the object the fluent setters act on; ConfigureDevice ends
                    // the chain after mode, units and gap tolerance are set.
                    mainViewModel.Connect.Select(e.Device).SetMode(App.SessionSettings.EZEnergyMode).SetUnitsOfMeasurement(App.SessionSettings.EnergyUnits).SetGapTolerance(App.SessionSettings.EzEnergyGtBase).ConfigureDevice();
                }
                else if (e.Device.Type == DeviceType.EZSpeed)
                {
                    // The units come from the combobox's selected index cast to the enum, so the
                    // combobox items must stay in the enum's order. The stored gap tolerance is in
                    // SpeedUnits and is converted to base units before it is sent.
                    mainViewModel.Connect.Select(e.Device).SetMode(App.SessionSettings.EZSpeedMode).SetUnitsOfMeasurement((UnitsOfMeasurement)ezspeedUnitsCombobox.SelectedIndex).SetGapTolerance(Converters.UnitConverters.SpeedUnitsToBase(App.SessionSettings.ActualEzSpeedGapTolerance, App.SessionSettings.SpeedUnits)).ConfigureDevice();
                }
                else if (e.Device.Type == DeviceType.EZPressure)
                {
                    // Pressure devices get mode None, the session's pressure units and no gap
                    // tolerance.
                    mainViewModel.Connect.Select(e.Device).SetMode(EZMetrology.EZAnything.Data.DeviceMode.None).SetUnitsOfMeasurement(App.SessionSettings.PressureUnits).ConfigureDevice();
                }


                // Restores the selection captured before this device was configured, so later
                // commands keep going to the same devices.
                mainViewModel.Connect.Select(previousSelection);
            }
            else if (e.Type == ReadyType.Location)
            {
                ObservableCollection<EZMetrology.EZAnything.EZSimpleDevice> previousSelection = mainViewModel.Connect.DevicesSelected;
                {
                    // The first active location decides the door. With no active location, the
                    // else branch sends None instead.
                    if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive))
                    {
                        // The door is sent only when the licensed features include InfoDmc. The
                        // location is still assigned to the device without it.
                        if (listLicTypes.Contains(AuditFeature.InfoDmc))
                        {
                            Console.WriteLine("set door");

                            DoorLocation value = DoorLocation.None;

                            // Door and window names on the same corner map to the same
                            // DoorLocation, e.g. "Right Rear Window" gives RightRear. Any
                            // unmatched name leaves None, and None is sent as-is.
                            if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Front Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Front Window"))
                            {
                                value = DoorLocation.LeftFront;
                            }
                            else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Rear Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Rear Window"))
                            {
                                value = DoorLocation.LeftRear;
                            }
                            else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Front Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Front Window"))
                            {
                                value = DoorLocation.RightFront;
                            }
                            else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Rear Door" || (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Rear Window"))
                            {
                                value = DoorLocation.RightRear;

                            }

                            // Special case for Trunk only
                            else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Trunk")
                            {
                                value = DoorLocation.Trunk;
                            }

                            //Send Vehicle When Location Updated
                            mainViewModel.Connect.Select(e.Device).SendVehicle(value, value);
                        }

                        // Records the first active location on the device that raised the event.
                        e.Device.Location = mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault();
                    }
                    else
                    {
                        // No location is active, so the device is cleared by sending None for both
                        // arguments on the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {

                            mainViewModel.Connect.Select(e.Device).SendVehicle(DoorLocation.None, DoorLocation.None);
                        });
                    }
                }
                mainViewModel.Connect.Select(previousSelection);

            }
        }

        /// <summary>
        /// Shows the overlay with neither its text panel nor its text-and-button panel, or hides
        /// it. The main audit grid is disabled exactly while the overlay is requested.
        /// </summary>
        public void EnableSplashScreen(bool toEnable)
        {
            loadingtxtandbtn.Visibility = Visibility.Collapsed;
            LoadingTxt.Visibility = Visibility.Collapsed;

            if (toEnable)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadingGrid.Visibility = Visibility.Visible;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Hidden rather than Collapsed, so the overlay keeps its layout space while
                    // invisible.
                    LoadingGrid.Visibility = Visibility.Hidden;
                });
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The lambda returns the assigned value, so this is the Func overload of Invoke;
                // the result is discarded.
                return RealAuditGrid.IsEnabled = !toEnable;
            });
        }


        /// <summary>
        /// Shows the variant with a label and button. It is used for import progress, where the
        /// button cancels the import.
        /// </summary>
        public void EnableSplashScreenWithTextAndButton(bool toEnable, string text)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                loadingtxtandbtn.Visibility = Visibility.Visible;
                LoadingTxt.Visibility = Visibility.Collapsed;
                lbltxtandbtn.Content = text;
            });




            // When PermaSplashScreen is set, a call with false leaves the overlay showing. The
            // grid below is still re-enabled, because that step does not check the flag.
            if (toEnable)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadingGrid.Visibility = Visibility.Visible;
                });
            }
            else if (!toEnable && !PermaSplashScreen)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadingGrid.Visibility = Visibility.Hidden;
                });
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                return RealAuditGrid.IsEnabled = !toEnable;
            });


        }


        /// <summary>
        /// Same as the text-and-button variant, but shows the text-only panel. The same
        /// PermaSplashScreen rule governs hiding.
        /// </summary>
        public void EnableSplashScreenWithText(bool toEnable, string text)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadingTxt.Visibility = Visibility.Visible;
                loadingtxtandbtn.Visibility = Visibility.Collapsed;
                lbljusttxt.Content = text;
            });
          

            if (toEnable)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadingGrid.Visibility = Visibility.Visible;
                });
            }
            else if(!toEnable && !PermaSplashScreen) 
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadingGrid.Visibility = Visibility.Hidden;
                });
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                return RealAuditGrid.IsEnabled = !toEnable;
            });
        }



        /// <summary>
        /// Runs on the UI thread. After a Yes, the CancelImport flag is set and the restart warning
        /// shown before the backup is restored. The app restarts and exits with code 1 only if
        /// RestoreBackUpDatabase returns true; otherwise it keeps running with the flag set.
        /// </summary>
        public void btnCancelImport_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var choose = DXMessageBox.Show("Are you sure you want to cancel the import?", "Cancel Import", MessageBoxButton.YesNo);

                if (choose == MessageBoxResult.Yes)
                {
                    mainViewModel.CancelImport = true;
                    DXMessageBox.Show("Audit will restart for you now", "Restart Warning", MessageBoxButton.OK);
                    if (mainViewModel.RestoreBackUpDatabase()) //Restore back up database
                    {
                        System.Windows.Forms.Application.Restart();
                        Environment.Exit(1);
                    }
                }

            });
        }

        /// <summary>
        /// Each import progress event re-shows the overlay with the event's text and the cancel
        /// button.
        /// </summary>
        public void ImportUpdated(object sender, ImportChangedEvent e)
        {
            EnableSplashScreenWithTextAndButton(true, e.EventString); 
        }

        /// <summary>
        /// Wires the window to the view models after LoadAuditCore has loaded the data. The
        /// location and measurement steps read data that call provides.
        /// </summary>
        private void SetupUi()
        {
            LoadAuditCore();
            

            // Clears IsViewed on every location that is marked viewed but is not active.
            var locationstotoggle = mainViewModel.LocationViewModel.Locations.Where(l => l.IsViewed && !l.IsActive);
            foreach (var location in locationstotoggle)
            {
                location.IsViewed = false;
            }

            //sets timestamp for inspected location
            foreach (Location l in mainViewModel.LocationViewModel.Locations)
            {
                if (l.Measurements.Any())
                {
                    // MoreLinq's MaxBy yields a sequence of the maxima, hence First(). The
                    // location shows the date of its newest measurement as a short date string.
                    l.TimeStamp = l.Measurements.MaxBy(m => m.TimeStamp).First().TimeStamp.ToShortDateString();
                }

            }
         

            // Receives null when no location is active.
            mainViewModel.CompleteMeasurementsViewModel.InitializeMeasurements(mainViewModel.LocationViewModel.Locations.FirstOrDefault(l => l.IsActive));
            
            // Bind: Location data
            locationsGrid.ItemsSource = mainViewModel.LocationViewModel.Locations;
            mainViewModel.LocationViewModel.PropertyChanged += LocationViewModel_PropertyChanged;
            // Bind: Measurement data
            measurementGrid.ItemsSource = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements;

            // WPF refuses to set ItemsSource while Items holds entries, so the list is emptied
            // here before it is bound at the end.
            ezDevicesListView.Items.Clear();
            mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.CollectionChanged += FilteredMeasurements_CollectionChanged;

            // Casts the enum to an index, so the combobox items must follow the enum's order.
            connectionTypeComboBox.SelectedIndex = (int)App.SessionSettings.EnabledConnectionTypes;

            mainViewModel.CompleteMeasurementsViewModel.PropertyChanged += CompleteMeasurementsViewModel_PropertyChanged;

            // Starts with every measurement's curve hidden.
            mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.ForEach(cm => cm.ShowCurve = false);

            //EZ-Force Graph
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.CollectionChanged += EnergyForceGraphData_CollectionChanged;

            //EZ-Energy Speed Graph
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.CollectionChanged += EnergySpeedGraphData_CollectionChanged;
            



            // The editor takes a decimal, so the stored setting is converted.
            averageForceSpeedEditor.Value = (decimal)App.SessionSettings.MovingAverageForceSpeed;

            mainRibbonControl.AllowMinimizeRibbon = true;

            // Graph filters, the measurement columns and then the tolerance values are applied in
            // that order. SetToleranceValues works on the grid's columns, which the call before it
            // adds.
            ApplyActiveDoorGraphFilters();
            // Append: Our required measurement columns
            PopulateMeasurementColumns();
            //apply the database tolerance values to the grid
            SetToleranceValues();

            //EZ Devices Setup
            foreach (EZSimpleDevice device in mainViewModel.Connect.DevicesConnected)
            {
                // Brings each connected device into line with the session settings. Speed devices,
                // like the ready handler, take their units from the combobox index.
                if (device.Type == DeviceType.EZSpeed)
                {
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZSpeedMode);
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement((UnitsOfMeasurement)ezspeedUnitsCombobox.SelectedIndex);                    
                }

                else if (device.Type == DeviceType.EZEnergy)
                {
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.EnergyUnits);

                    // For energy devices the mode follows the units read after they are set. Feet,
                    // Mm or M give the speed mode; Foot_Pons gives EzEnergy; Newton_Meters gives
                    // EzForce; the three energy-per-unit units give EzTough. Any other unit leaves
                    // the mode unchanged.
                    if (device.UnitsOfMeasurement == UnitsOfMeasurement.Feet || device.UnitsOfMeasurement == UnitsOfMeasurement.Mm || device.UnitsOfMeasurement == UnitsOfMeasurement.M)
                    {
                        mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZSpeedMode);
                    }
                    else if (device.UnitsOfMeasurement == UnitsOfMeasurement.Foot_Pons)
                    {
                        mainViewModel.Connect.Select(device).SetMode(DeviceMode.EzEnergy);
                    }
                    else if (device.UnitsOfMeasurement == UnitsOfMeasurement.Newton_Meters)
                    {
                        mainViewModel.Connect.Select(device).SetMode(DeviceMode.EzForce);
                    }
                    else if (device.UnitsOfMeasurement == UnitsOfMeasurement.Kilojoules || device.UnitsOfMeasurement == UnitsOfMeasurement.Joule || device.UnitsOfMeasurement == UnitsOfMeasurement.Kilojoules_Per_Meter_Squared)
                    {
                        mainViewModel.Connect.Select(device).SetMode(DeviceMode.EzTough);
                    }
                }
                else if (device.Type == DeviceType.EZPressure)
                {
                    mainViewModel.Connect.Select(device).SetMode(App.SessionSettings.EZPressureMode);
                    mainViewModel.Connect.Select(device).SetUnitsOfMeasurement(App.SessionSettings.PressureUnits);
                }

            }
          
            // The chart is set up before graph visibility and the toggle buttons are updated from
            // the measurements.
            SetupChart();

            HideorShowGraphFromMeasurements();
            
            UpdateToggleButtons();

            //Restore Device Connection
            mainViewModel.Connect.SavedDevicesLoad(@"C:\Users\Public\Documents\CalvoMex\Audit\");

            ezDevicesListView.ItemsSource = mainViewModel.Connect.Devices;

        }

        /// <summary>
        /// Reacts only to SelectedLocation changes. BeginInvoke queues the filter update on the UI
        /// thread without blocking the code that raised the event.
        /// </summary>
        private void LocationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedLocation")
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(ApplyActiveDoorGraphFilters));
            }
        }


        #endregion
    }
}
