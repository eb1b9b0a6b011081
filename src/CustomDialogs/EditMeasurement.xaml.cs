/*
 * A WPF control that moves the measurements currently selected in the main view model to another
 * vehicle and door location. The constructor reads the selection, builds a short list of vehicles
 * and a snapshot of all measurements, and then lays out one grid row per selected measurement:
 * editable vehicle and door combo boxes, plus read-only labels for the id, time stamp, current
 * door, current vehicle and the readings. The user either picks a vehicle and door for each row
 * or, with the "all the same" check box, one pair for every row. Saving walks the visual tree,
 * reads the choices and ids back by control name, and calls MakeDataBaseChangeAndSave once per
 * row; that method reassigns the measurement, refreshes location data, saves and refilters the
 * main grid. The Save and Cancel handlers set ClosedByCancel before closing the host window.
 */
using Audit.Converters;
using Audit.Data.ViewModels;
using DevExpress.Xpf.Core;
using EZMetrology.EZAnything;
using EZMetrology;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Audit.CustomDialogs
{
    public partial class EditMeasurement : UserControl
    {
        /// <summary>
        /// After GetSelectedMeasurements runs, this holds the same list object as
        /// SelectedMeasurements, not a copy.
        /// </summary>
        public List<CompleteMeasurement> MeasurementToDelete = new List<CompleteMeasurement>();
        List<CompleteMeasurement> SelectedMeasurements = new List<CompleteMeasurement>();
        /// <summary>
        /// Snapshot of every complete measurement, taken once in the constructor.
        /// </summary>
        List<CompleteMeasurement> AllMeasurements = new List<CompleteMeasurement>();
        public List<CompleteMeasurement> NewMeasurements = new List<CompleteMeasurement>();
        /// <summary>
        /// One short entry per vehicle in the data context, filled by GetVehicles; it backs the
        /// "all" vehicle combo box and is copied into each row's choices.
        /// </summary>
        public List<VehicleClassShort> VehicleList = new List<VehicleClassShort>();

        /// <summary>
        /// Tells how the window was closed: true after Cancel, false only after a save that passed
        /// its checks.
        /// </summary>
        public bool ClosedByCancel;
        /// <summary>
        /// Chooses the save path in btnSave_Click; set only by the check box handler, so it stays
        /// false until the box is toggled.
        /// </summary>
        public bool AllSame;

        MainViewModel ViewModel;

        /// <summary>
        /// The call order matters: SetupDataGrid copies VehicleList into each selected measurement
        /// and builds rows from SelectedMeasurements, so both must be filled first.
        /// </summary>
        public EditMeasurement(MainViewModel viewmodel)
        {
            InitializeComponent();
            ViewModel = viewmodel;

            GetSelectedMeasurements();
            GetVehicles();
            GetAllMeasurements();
            SetupDataGrid();
        }

        #region Private Methods

        private void GetSelectedMeasurements()
        {
            //Gets selected measurements and displays how many to the user
            SelectedMeasurements = ViewModel.CompleteMeasurementsViewModel.GetSelectedMeasurements();
            // For example, three selected items show "3 measurements selected to be moved".
            lblnumberall.Content = SelectedMeasurements.Count.ToString() + " measurements selected to be moved";

            //Saves these to be deleted and added back later
            MeasurementToDelete = SelectedMeasurements;
        }

        private void GetVehicles()
        {
            //Gets all the vehicles one time
            VehicleList.Clear();

            // Each Vehicle is wrapped in a VehicleClassShort, which the combo boxes and save
            // methods read for Name, ID and DoorLocations.
            foreach (Vehicle v in ViewModel.DataContext.Vehicles)
            {
                VehicleClassShort v2 = new VehicleClassShort(v);
                VehicleList.Add(v2);
            }

            cmbVehicleAll.ItemsSource = VehicleList;
        }

        private void GetAllMeasurements()
        {
            //Gets all measurements one time
            AllMeasurements = ViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.ToList();
        }

        private void AddSelectedMeasurementsToGrid()
        {
            foreach(CompleteMeasurement c in SelectedMeasurements)
            {

            }
        }

        private void PopulateVehicleComboBox()
        {
            // GroupBy keeps groups in order of first appearance, so the list gets one vehicle name
            // per distinct Vehicle value, in the order the snapshot first lists it.
            var list = AllMeasurements.GroupBy(x => x.Vehicle)
                .Select(y => y.First()).Distinct();

            List<string> vl = new List<string>();

            foreach (CompleteMeasurement c in list)
            {
                vl.Add(c.Vehicle);
            }
        }

        private void PopulateDoorComboBox(string door)
        {
            // Grouping by Location and then keeping only the group equal to door leaves at most
            // one entry.
            var list = AllMeasurements.GroupBy(x => x.Location)
                .Select(y => y.First()).Distinct().Where(z => z.Location.ToString() == door);

            List<string> vl = new List<string>();

            foreach (CompleteMeasurement c in list)
            {
                vl.Add(c.Location);
            }
        }

        private void SetupDataGrid()
        {
            //Sets up N number of grid slots or lines in Row Defination to align with selected measurements
            foreach(CompleteMeasurement c in SelectedMeasurements)
            {
                // Each measurement gets its own new list, so removing the unassigned entry here
                // leaves VehicleList, and the "all" combo box, unchanged.
                List<VehicleClassShort> vl = new List<VehicleClassShort>();
                vl.AddRange(VehicleList);
                c.AvailableVehicles = vl;

                // Rows may not choose "Unassigned Vehicle"; the name must match exactly, and if no
                // such vehicle exists nothing is removed.
                VehicleClassShort v1 = c.AvailableVehicles.Where(x => x.Name == "Unassigned Vehicle").FirstOrDefault();

                if (v1 != null)
                    c.AvailableVehicles.Remove(v1);
            }

            foreach(CompleteMeasurement m in SelectedMeasurements)
            {
                RowDefinition newRow = new RowDefinition();
                // Auto height lets each row grow to fit its stack panel of 35-pixel controls.
                newRow.Height = new GridLength(1, GridUnitType.Auto);
                SelectedMeasGrid.RowDefinitions.Add(newRow);

                // The index of the row just added becomes the numeric suffix of every control name
                // in that row. SelectedVehicleChanged relies on these suffixes to pair a row's
                // vehicle combo with its door combo.
                StackPanel st = AddStackPanel(SelectedMeasGrid.RowDefinitions.Count - 1, m);

                SelectedMeasGrid.Children.Add(st);
                Grid.SetRow(st, SelectedMeasGrid.RowDefinitions.Count - 1);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Fills the shared door combo with the chosen vehicle's door locations, copied into a new
        /// list.
        /// </summary>
        private void SelectedAllVehicleChanged(object sender, SelectionChangedEventArgs e)
        {
            //If one combo box selection of vehicle has changed all change
            VehicleClassShort s = (VehicleClassShort)cmbVehicleAll.SelectedItem;

            //Gets the door locations from specified vehicle
            List<string> DoorLocations = new List<string>();

            foreach (string d in s.DoorLocations)
            {
                DoorLocations.Add(d);
            }

            cmbLocationAll.ItemsSource = DoorLocations;
        }

        private void SelectedVehicleChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the per-row vehicle combos subscribe to this handler, so the sender is always
            // one of the "cmbAvailable" boxes.
            ComboBox s = (ComboBox)sender;

            //Gets specific number of the combo box that changed
            string result = new string(s.Name.Where(c => char.IsDigit(c)).ToArray());

            //Gets the door locations from specified vehicle
            VehicleClassShort s2 = (VehicleClassShort)s.SelectedItem;

            List<string> DoorLocations = new List<string>();

            foreach (string d in s2.DoorLocations)
            {
                DoorLocations.Add(d);
            }

            //Sets if the measurement that changed has a specific name marching
            //The correct combo box is changed
            foreach (StackPanel sp in FindVisualChildren<StackPanel>(this.SelectedMeasGrid))
            {
                foreach (ComboBox c in FindVisualChildren<ComboBox>(sp))
                {
                    if (c.Name == "cmbLocations" + result)
                    {
                        c.ItemsSource = DoorLocations;
                    }
                }
            }
        }

        private StackPanel AddStackPanel(int count, CompleteMeasurement item)
        {
            //Adds the aproriate elements to a row in the grid
            //The point of this is to make a row visual that communicating the current stae of a measurement and allow
            //The user to edit potential parts of it

            StackPanel sp = new StackPanel();
            // Every named control in the row shares this count suffix; the save methods find
            // controls by name fragments, not by position.
            sp.Name = "stack" + count.ToString();
            sp.Orientation = Orientation.Horizontal;
            sp.Margin = new Thickness(0, 4, 0, 0);

            ComboBox cmb1 = new ComboBox();
            cmb1.Name = "cmbAvailable" + count.ToString();
            cmb1.ItemsSource = item.AvailableVehicles;
            cmb1.SelectionChanged += SelectedVehicleChanged;
            cmb1.Width = 120;
            cmb1.Height = 35;
            cmb1.VerticalAlignment = VerticalAlignment.Center;
            cmb1.Margin = new Thickness(10, 0, 10, 0);

            ComboBox cmb2 = new ComboBox();
            cmb2.Name = "cmbLocations" + count.ToString();
            // The door list stays empty until a vehicle is chosen in cmb1 and
            // SelectedVehicleChanged fills it.
            cmb2.ItemsSource = null;
            cmb2.Width = 120;
            cmb2.Height = 35;
            cmb2.VerticalAlignment = VerticalAlignment.Center;
            cmb2.Margin = new Thickness(10, 0, 10, 0);

            // Hidden still takes layout space, so this 200-wide label leaves a gap. Its Content
            // carries the measurement id, which the save methods read back to find the
            // measurement.
            Label lbl0 = new Label()
            {
                Name = "ID" + count.ToString(),
                Content = item.Id.ToString(),
                Height = 35,
                Width = 200,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
                Visibility = Visibility.Hidden,
            };

            Label lbl1 = new Label()
            {
                Content = item.TimeStamp.ToString(),
                Height = 35,
                Width = 160,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0)

            };

            Label lbl2 = new Label()
            {
                Name = "Location" + count.ToString(),
                Content = item.Location.ToString(),
                Height = 35,
                Width = 120,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };

            // Shows the vehicle the measurement belongs to before any change.
            Label lbl3 = new Label()
            {
                Name = "Current" + count.ToString(),
                Content = item.Vehicle,
                Height = 35,
                Width = 120,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };

            sp.Children.Add(cmb1);
            sp.Children.Add(cmb2);
            sp.Children.Add(lbl0);
            sp.Children.Add(lbl1);
            sp.Children.Add(lbl2);
            sp.Children.Add(lbl3);

            // One abbreviation variable is reused for every reading label, and each loop
            // overwrites it.
            string m = "";

            // Force, torque and angle rows come only from EZEnergy readings. Velocity is shown
            // for any device type.
            foreach (Measurement item2 in item.Measurements.Where(x => x.Type == MeasurementType.Force && x.EZDevice_Type == DeviceType.EZEnergy))
            {
                // Force readings use the measurement's ForceUnit for their abbreviation. Angle and
                // speed readings below use Unit.
                m = Utility.GetUnitAbbrevation(item2.ForceUnit);

                Label lbl4 = new Label()
                {
                    Content = item2.RawValue + " " + m.ToString(),
                    Height = 35,
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                sp.Children.Add(lbl4);
            }

            foreach (Measurement item2 in item.Measurements.Where(x => x.Type == MeasurementType.Torque && x.EZDevice_Type == DeviceType.EZEnergy))
            {
                // Torque labels always use the Newton abbreviation, whatever unit the reading
                // carries.
                m = Utility.GetUnitAbbrevation(UnitsOfMeasurement.Newton);

                Label lbl5 = new Label()
                {
                    Content = item2.RawValue + " " + m.ToString(),
                    Height = 35,
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                sp.Children.Add(lbl5);
            }

            foreach (Measurement item2 in item.Measurements.Where(x => x.Type == MeasurementType.Angle && x.EZDevice_Type == DeviceType.EZEnergy))
            {
                m = Utility.GetUnitAbbrevation(item2.Unit);

                Label lbl6 = new Label()
                {
                    Content = item2.RawValue + " " + m.ToString(),
                    Height = 35,
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                sp.Children.Add(lbl6);
            }

            foreach (Measurement item2 in item.Measurements.Where(x => x.Type == MeasurementType.Speed))
            {
                m = Utility.GetUnitAbbrevation(item2.Unit);

                Label lbl7 = new Label()
                {
                    Content = item2.RawValue + " " + m.ToString(),
                    Height = 35,
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                sp.Children.Add(lbl7);
            }

            // EZPressure readings of any type are converted and labelled with the session's pressure
            // unit.
            foreach (Measurement item2 in item.Measurements.Where(x => x.EZDevice_Type == DeviceType.EZPressure))
            {
                // The abbreviation comes from the session setting, matching the value that
                // ConvertPressureUnits produces from the raw reading.
                m = Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits);

                Label lbl9 = new Label()
                {
                    Content = UnitConverters.ConvertPressureUnits(item2.RawValue) + " " + m.ToString(),
                    Height = 35,
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                sp.Children.Add(lbl9);
            }

            return sp;
        }

        private void chkallthesame_checked(object sender, RoutedEventArgs e)
        {
            // With nothing selected the check box changes neither the panels nor AllSame, so
            // saving stays on the per-row path.
            if (SelectedMeasurements.Count > 0)
            {
                if (chkEditAllSame.IsChecked == true)
                {
                    // Only one editing area is visible at a time: the per-row grid, or the single
                    // vehicle and door pair that applies to all rows.
                    gridnormaledit.Visibility = Visibility.Hidden;

                    Grideditall.Visibility = Visibility.Visible;

                    AllSame = true;
                }
                else
                {
                    gridnormaledit.Visibility = Visibility.Visible;

                    Grideditall.Visibility = Visibility.Hidden;

                    AllSame = false;
                }
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A false result means a required combo box had no selection. The method returns, so
            // the window stays open and the user can finish choosing.
            if (AllSame == false)
            {
                if (SaveLocationChangesToDataBaseIndividual() == false)
                    return;
            }
            else
            {
                if (SaveLocationChangesToDataBaseAllAsOne() == false)
                    return;
            }

            ClosedByCancel = false;
            // Closes the window that hosts this control, not just the control.
            Window.GetWindow(this).Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClosedByCancel = true;
            Window.GetWindow(this).Close();
        }

        #endregion

        #region Data BaseSave Methods

        /// <summary>
        /// For each row, reads the chosen vehicle and door from the combos, then the id and current
        /// door from the labels. It returns false at the first row missing a choice, and rows
        /// already handled by then have been saved.
        /// </summary>
        private bool SaveLocationChangesToDataBaseIndividual()
        {
            foreach (StackPanel sp in FindVisualChildren<StackPanel>(this.SelectedMeasGrid))
            {
                string vehicle = "";
                string location = "";
                string vehicleId = "";
                string id = "";
                string door = "";

                foreach (ComboBox c in FindVisualChildren<ComboBox>(sp))
                {
                    // The match uses Contains, so any combo whose name includes this fragment
                    // counts; the rows built by AddStackPanel name exactly one per row.
                    if (c.Name.Contains("cmbAvailable"))
                    {
                        VehicleClassShort s2 = (VehicleClassShort)c.SelectedItem;

                        //Means user didn't make a selection for a combo box, so don't process measurements 
                        if (s2 == null)
                        {
                            return false;
                        }

                        vehicle = s2.Name;

                        // vehicleId is later compared with Vehicle.Id.ToString() to gather that
                        // vehicle's locations.
                        vehicleId = s2.ID;
                    }

                    if (c.Name.Contains("cmbLocations"))
                    {
                        if (c.SelectedItem != null)
                            location = c.SelectedItem.ToString();
                        else
                            return false;
                    }
                }

                foreach (Label l in FindVisualChildren<Label>(sp))
                {
                    // Content was set from item.Id.ToString() in AddStackPanel, so this string can
                    // be compared with the same conversion in MakeDataBaseChangeAndSave.
                    if (l.Name.Contains("ID"))
                    {
                        id = l.Content.ToString();
                    }

                    // Only the named door label matches. The time stamp label has no name, so none
                    // of these checks pick it up.
                    if (l.Name.Contains("Location"))
                    {
                        door = l.Content.ToString();
                    }

                    if (l.Name.Contains("Current"))
                    {
                        string c = l.Content.ToString();
                    }
                }

                //Done if door string is blank, stack panel not found or success. Basically runs once  
                if (door != "")
                {
                    MakeDataBaseChangeAndSave(vehicle, location, vehicleId, id, door);
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the shared vehicle and door selections once, before the loop. Every row then
        /// moves to that same pair, and the per-row combos are ignored.
        /// </summary>
        private bool SaveLocationChangesToDataBaseAllAsOne()
        {
            string vehicle = "";
            string vehicleId = "";

            VehicleClassShort s2 = (VehicleClassShort)cmbVehicleAll.SelectedItem;

            //Means user didn't make a selection for a combo box, so don't process measurements 
            if (s2 == null)
            {
                return false;
            }

            vehicle = s2.Name;
            vehicleId = s2.ID;
            if (cmbLocationAll.SelectedItem == null)
            {
                return false;
            }
            // The door is stored by name; MakeDataBaseChangeAndSave matches it against
            // Location.Name.
            string location = cmbLocationAll.SelectedItem.ToString();

            foreach (StackPanel sp in FindVisualChildren<StackPanel>(this.SelectedMeasGrid))
            {
                string id = "";
                string door = "";

                foreach (Label l in FindVisualChildren<Label>(sp))
                {
                    if (l.Name.Contains("ID"))
                    {
                        id = l.Content.ToString();
                    }

                    if (l.Name.Contains("Location"))
                    {
                        door = l.Content.ToString();
                    }


                    if (l.Name.Contains("Current"))
                    {
                        string c = l.Content.ToString();
                    }
                }

                //Done if door string is blank, stack panel not found or success. Basically runs once  
                if (door != "")
                {
                    MakeDataBaseChangeAndSave(vehicle, location, vehicleId, id, door);
                }
            }

            return true;
        }

        //FYI the current vehicle name is no longer valid because this is called altering it 
        private void MakeDataBaseChangeAndSave(string newvehiclename, string newvehiclelocation, string newvehicleid, string currentid, string currentdoorlocation)
        {
            //Gets vehicle
            Vehicle v = ViewModel.LocationViewModel.Vehicles.Where(x => x.Name == newvehiclename).FirstOrDefault();

            //This creates a new door if it doesn't already exist
            if (ViewModel.LocationViewModel.CreateLocation(v.Name, newvehiclelocation) == Result.Ok)
            {
                // Stays null unless a location on the target vehicle has the requested name; if
                // several match, the loop keeps the last one.
                Location NewLocation = null;

                //Gets the measurement & assigns the new vehicle locaton
                CompleteMeasurement completeMeasurement = ViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Where(x => x.Id.ToString() == currentid).FirstOrDefault();
                // Vehicle and Location on the complete measurement are plain strings; the
                // readings' Location objects are updated separately below.
                completeMeasurement.Vehicle = newvehiclename;
                completeMeasurement.Location = newvehiclelocation;

                //Gets all the experiment locations at specified vehicle
                List<ExpLocation> ExpLocations = new List<ExpLocation>();

                foreach (ExpLocation expLocation in ViewModel.LocationViewModel.ExpLocations)
                {
                    if (expLocation.Vehicle != null)
                    {
                        // Vehicle ids are compared as strings because the combo boxes supply the
                        // id as text.
                        if (expLocation.Vehicle.Id.ToString() == newvehicleid)
                        {
                            ExpLocations.Add(expLocation);
                        }
                    }
                }

                //Gets all the locations at specified vehcile
                List<Location> tempLocations = new List<Location>();

                foreach (Location l in ViewModel.LocationViewModel.Locations)
                {
                    if (l.Vehicle != null)
                    {
                        if (l.Vehicle.Id.ToString() == newvehicleid)
                        {
                            tempLocations.Add(l);
                        }
                    }
                }

                //Gets specific location at vehile needed
                foreach (Location l in tempLocations)
                {
                    if (l.Name == newvehiclelocation)
                    {
                        NewLocation = l;
                    }
                }

                if (NewLocation == null)
                {
                    // The measurement's vehicle and location strings were already changed above,
                    // but nothing is saved when this path returns.
                    DXMessageBox.Show("Error Occured Finding Location");
                    return;
                }

                //Assigns measurement to specific vehicle & location
                completeMeasurement.Vin = NewLocation.Vehicle.Vin;
                completeMeasurement.Description = NewLocation.Vehicle.Description;

                foreach (Measurement m in completeMeasurement.Measurements)
                {
                    m.Location = NewLocation;
                    // Every reading now shares the one NewLocation object, so this marks that
                    // location inactive.
                    m.Location.IsActive = false;
                }

                foreach (Location loc in ViewModel.LocationViewModel.Locations)
                {
                    // This runs over all locations, not just the new one, since the old location
                    // has lost measurements.
                    loc.UpdateLowestClosed();
                }

                foreach (Location loc in ViewModel.LocationViewModel.Locations)
                {
                    if (loc.Measurements.Any())
                    {
                        // MaxBy returns every reading tied for the latest time; First picks one,
                        // and its date becomes the location's short-date stamp. Locations with no
                        // readings keep their old stamp.
                        loc.TimeStamp = loc.Measurements.MaxBy(m => m.TimeStamp).First().TimeStamp.ToShortDateString();
                    }
                }

                //Saves changes
                ViewModel.SaveDatabaseAsync();

                //OK to send new DataGrid to grid
                ViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(NewLocation);
            }
            else
                DXMessageBox.Show("Error Creating Door");
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// Lazily walks the visual tree depth-first, yielding each match before its own
        /// descendants; a match's children are searched too. A null root yields nothing. It only
        /// sees elements already in the visual tree, such as the panels and controls added to
        /// SelectedMeasGrid.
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

                    // The recursion runs for every child, not only matches, so controls nested
                    // inside non-matching panels are still found.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        #endregion

    }
}
