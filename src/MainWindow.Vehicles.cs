/*
 * Drives the location grid of the main window: it switches which locations are viewed (only the
 * selected one, none, or all), creates a vehicle location and pushes it to connected devices, and
 * deletes or archives the selected locations. The three view handlers rebuild the measurement and
 * graph collections of CompleteMeasurementsViewModel to match the viewed locations. Each of them
 * then saves the database and calls HideorShowGraphFromMeasurements. viewActiveButton_Click and
 * viewAllButton_Click record the chosen view in locationViewMode, and
 * createVehicleButton_ItemClick reads it to reapply that view once a new location exists. The
 * selection, delete and archive handlers first move keyboard focus to an ancestor of the grid
 * before acting on the IsSelected flags.
 */
using Audit.Data;
using Audit.Data.ViewModels;
using DevExpress.XtraPrinting;
using EZMetrology;
using EZMetrology.DRM;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MahApps.Metro;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using DevExpress.Utils;
using DevExpress.Xpf.Docking;
using System.Windows.Threading;
using Microsoft.Win32;
using DevExpress.Xpf.Bars;
using MoreLinq;
using System.IO;
using DevExpress.Xpf.Core;
using DevExpress.XtraReports;
using DevExpress.Xpf.Layout.Core;
using System.Windows.Controls.Primitives;
using ClosedXML.Excel;
using Audit.Data.Models;

namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Shows only the locations that match the selected one and filters measurements to it. The
        /// buttons and loading panel are restored on every path, and even with no selection the
        /// mode still becomes "active" and the database is saved.
        /// </summary>
        private async void viewActiveButton_Click(object sender, RoutedEventArgs e)
        {

            viewAllButton.IsEnabled = false;
            viewNoneButton.IsEnabled = false;
            locationsGrid.ShowLoadingPanel = true;
            if (mainViewModel.LocationViewModel.SelectedLocation != null)
            {
                

                // Empties every measurement and graph collection and clears all IsViewed flags
                // first, so the matching loop below starts from nothing viewed.
                ViewNoLocations();

                mainViewModel.LocationViewModel.SelectedLocation.IsViewed = true;
                // Matching uses vehicle name, door and VIN rather than Id, so several rows can end
                // up viewed. For example, with a selection of name "A", door 1 and VIN "X", every
                // row with those three values becomes viewed and all others are hidden.
                foreach (var location in mainViewModel.LocationViewModel.Locations)
                {
                    if (location.Vehicle.Name == mainViewModel.LocationViewModel.SelectedLocation.Vehicle.Name
                        && location.Door == mainViewModel.LocationViewModel.SelectedLocation.Door
                        && location.Vehicle.Vin == mainViewModel.LocationViewModel.SelectedLocation.Vehicle.Vin)
                    {
                        location.IsViewed = true;
                    }
                    else
                    {
                        location.IsViewed = false;
                    }


                }




                // When Locations holds an entry with the selected location's Id, that entry's
                // Measurements list is assigned to the selected object before filtering. With no
                // such entry, the selected object keeps its own measurements.
                if (mainViewModel.LocationViewModel.Locations.Any(l => l.Id == mainViewModel.LocationViewModel.SelectedLocation.Id))
                {
                    mainViewModel.LocationViewModel.SelectedLocation.Measurements = mainViewModel.LocationViewModel.Locations.First(l => l.Id == mainViewModel.LocationViewModel.SelectedLocation.Id).Measurements;
                }


                // Awaited so that the filtering completes before the buttons are enabled again
                // below.
                await mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(mainViewModel.LocationViewModel.SelectedLocation);


            }
            viewAllButton.IsEnabled = true;
            viewNoneButton.IsEnabled = true;
            locationsGrid.ShowLoadingPanel = false;

            // createVehicleButton_ItemClick reads this string to reapply the current view after it
            // adds a location.
            locationViewMode = "active";
            mainViewModel.SaveDatabase();
            HideorShowGraphFromMeasurements();

        }


        /// <summary>
        /// Resets the view to nothing shown. It empties the filtered measurements and each current
        /// graph-data collection, asks the view model to show no locations, and clears every
        /// IsViewed flag.
        /// </summary>
        private void ViewNoLocations()
        {
            mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyAngleGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentForceAngleAverageGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentForceAverageGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAngleAverageGraphData.Clear();
            mainViewModel.CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData.Clear();
            mainViewModel.LocationViewModel.ViewNoLocations(true);


            foreach (var item in mainViewModel.LocationViewModel.Locations)
            {
                item.IsViewed = false;
            }



            // Setting ItemsSource to null and then back to the same collection makes the grid
            // rebind, even though the collection reference does not change.
            locationsGrid.ItemsSource = null;
            locationsGrid.ItemsSource = mainViewModel.LocationViewModel.Locations;


            
            locationsGrid.RefreshData();
            HideorShowGraphFromMeasurements();

        }

        /// <summary>
        /// Shows every location and every measurement. The rebuild runs on the application
        /// dispatcher at Send priority, and the operation is awaited so the buttons come back only
        /// after it has run.
        /// </summary>
        private async void viewAllButton_Click(object sender, RoutedEventArgs e)
        {
            viewAllButton.IsEnabled = false;
            viewNoneButton.IsEnabled = false;
            locationsGrid.ShowLoadingPanel = true;
            await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                // These three handlers are detached while their collections are cleared, so the
                // clears raise nothing in them. They are reattached before AddRange, so adding the
                // full measurement set does reach them.
                mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.CollectionChanged -= CurrentEZSpeedGraphData_CollectionChanged;
                mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.CollectionChanged -= CurrentEnergyGraphData_CollectionChanged;
                mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.CollectionChanged -= FilteredMeasurements_CollectionChanged;





                mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Clear();
                mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.Clear();
                mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.Clear();
                mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.CollectionChanged += CurrentEZSpeedGraphData_CollectionChanged;
                mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData.CollectionChanged += CurrentEnergyGraphData_CollectionChanged;
                mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.CollectionChanged += FilteredMeasurements_CollectionChanged;
                mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.AddRange(mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements);


                // Flattens the per-location measurement lists into one list, so the graphs receive
                // the measurements of all locations together.
                mainViewModel.CompleteMeasurementsViewModel.AddMeasurementsToGraphs(mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.SelectMany(m => m.Measurements).ToList());



                mainViewModel.LocationViewModel.ViewAllLocations();

                // The charts are told to update explicitly once their graph data has been
                // refilled, and the line helpers follow.
                ezSpeedChart.UpdateData();
                ezEnergyForceChart.UpdateData();
                ezEnergySpeedChart.UpdateData();
                ezenergyEnergyChart.UpdateData();

                UpdateSpeedChartLines();
                UpdateEnergyChartLines();

                // Every location is flagged as viewed to match the all-locations view requested
                // from the view model above.
                foreach (var item in mainViewModel.LocationViewModel.Locations)
                {
                    item.IsViewed = true;
                }
                locationsGrid.RefreshData();

                measurementGrid.RefreshData();

            }));


            viewAllButton.IsEnabled = true;
            viewNoneButton.IsEnabled = true;
            locationsGrid.ShowLoadingPanel = false;

            locationViewMode = "all";
            mainViewModel.SaveDatabase();
            HideorShowGraphFromMeasurements();

        }

        /// <summary>
        /// Walks up from the grid's Parent, following the visual tree, and focuses the first
        /// focusable element it finds before all locations are selected. If no ancestor is
        /// focusable, focus stays where it is.
        /// </summary>
        private void selectAllVehicles_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject p = locationsGrid.Parent;
            while (p != null)
            {
                UIElement element = p as UIElement;
                if (element != null && element.Focusable)
                {
                    element.Focus();
                    break;
                }
                p = VisualTreeHelper.GetParent(p);
            }

            mainViewModel.LocationViewModel.SelectAllLocation();
            locationsGrid.RefreshData();
        }

        /// <summary>
        /// Uses the same walk to the first focusable ancestor before clearing every selection flag.
        /// </summary>
        private void selectNoVehicles_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject p = locationsGrid.Parent;
            while (p != null)
            {
                UIElement element = p as UIElement;
                if (element != null && element.Focusable)
                {
                    element.Focus();
                    break;
                }
                p = VisualTreeHelper.GetParent(p);
            }

            mainViewModel.LocationViewModel.DeselectAllLocation();
            locationsGrid.RefreshData();
        }

        /// <summary>
        /// Uses the same walk to the first focusable ancestor before flipping each location's
        /// selection.
        /// </summary>
        private void invertSelectedVehicles_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject p = locationsGrid.Parent;
            while (p != null)
            {
                UIElement element = p as UIElement;
                if (element != null && element.Focusable)
                {
                    element.Focus();
                    break;
                }
                p = VisualTreeHelper.GetParent(p);
            }

            mainViewModel.LocationViewModel.InvertSelectedLocations();
            locationsGrid.RefreshData();
        }

        /// <summary>
        /// Creates a new location in one of two ways. When listLicTypes lacks
        /// AuditFeature.SelectVehicle, it creates a default "NewVehicle" with blank text fields at
        /// once. Otherwise it asks for details in a dialog, makes the new location active, and
        /// sends it to every initialized device.
        /// </summary>
        private async void createVehicleButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            EnableSplashScreenWithText(true, "Waiting on vehicle window to close");
            createVehicleButton.IsEnabled = false;
            if (!listLicTypes.Contains(AuditFeature.SelectVehicle))
            {
                // Clears the current view before the default vehicle is added, so no old
                // measurements remain on screen.
                ViewNoLocations();
                await mainViewModel.LocationViewModel.CreateVehicle("NewVehicle", "", "", "", true);
                SetStatusText(PositiveColor, "Door created");
                ActiveDoorLocation.Text = "Door Active";
                ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);
            }
            else
            {
                NewVehicleWindow newVehicleWindow = new NewVehicleWindow();
                newVehicleWindow.ShowDialog();
                // A null SelectedItemValue means no location was picked in the dialog. In that
                // case all of the work below is skipped and only the closing steps at the end run.
                if (newVehicleWindow.NewVehicleLocation.SelectedItemValue != null)
                {
                    // Every active location is deactivated on the UI dispatcher before
                    // CreateVehicle runs, so the new location can take the active role.
                    if (mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive))

                    {


                        foreach (var location in mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() => location.IsActive = false );
                        }

                    }
                    await mainViewModel.LocationViewModel.CreateVehicle(newVehicleWindow.NewVehicleLocation.SelectedItemValue.ToString(), newVehicleWindow.VinBox.Text.ToString(), newVehicleWindow.NameBox.Text.ToString(), newVehicleWindow.DescriptionBox.Text.ToString(), true);
                    try
                    {
                        // Moves grid focus to the first active location and clears IsActive on the
                        // row that was focused before. Any exception here is swallowed, so the
                        // header and device steps below still run.
                        if (locationTableView.FocusedRow !=
                            mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault())
                        {
                            if (locationTableView.FocusedRow != null)
                                ((Location)locationTableView.FocusedRow).IsActive = false;

                            locationTableView.FocusedRow =
                                mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault();
                        }

                        locationTableView.PostEditor();
                        locationsGrid.RefreshData();
                    }
                    catch (Exception)
                    {

                    }




                    // These header lines need an active location to exist after CreateVehicle,
                    // because FirstOrDefault yields null when none is active.
                    ActiveDoorVehicle.Text = mainViewModel.LocationViewModel.Locations
                        .Where(m => m.IsActive)
                        .FirstOrDefault().Vehicle.Name.ToString();
                    ActiveDoorLocation.Text = mainViewModel.LocationViewModel.Locations
                        .Where(m => m.IsActive)
                        .FirstOrDefault().Name.ToString();
                    ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);

                    // Reapplies whichever view was last chosen, and an empty mode counts as
                    // "active". The handlers are async void and are not awaited, so each one runs
                    // only up to its first await before this method continues.
                    if (locationViewMode == "none")
                    {
                        viewNoneButton_Click(sender, e);
                    }
                    else if (locationViewMode == "all")
                    {
                        viewAllButton_Click(sender, e);
                    }
                    else if (locationViewMode == "active" || locationViewMode == "")
                    {
                        viewActiveButton_Click(sender,e);
                    }
                    SetStatusText(PositiveColor, "Door created");
                    EnableSplashScreen(true);
                    // Handles each initialized device in turn. The active location's name is
                    // mapped to a DoorLocation (for example "Left Rear Window" gives LeftRear, and
                    // unmatched names stay None), and the door is displayed and then activated
                    // before the device is given the location. The fixed delays add up to at least
                    // 10 seconds per device, so three devices take at least 30 seconds.
                    foreach (var device in mainViewModel.Connect.Devices.Where(m => m.Status == InitializationStatus.Initialized))
                    {
                        DoorLocation dl = DoorLocation.None;
                        if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Front Door" || mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Front Window")

                        {
                            dl = DoorLocation.LeftFront;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Rear Door" || mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Left Rear Window")

                        {
                            dl = DoorLocation.LeftRear;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Front Door" || mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Front Window")
                        {
                            dl = DoorLocation.RightFront;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Rear Door" || mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Right Rear Window")
                        {
                            dl = DoorLocation.RightRear;
                        }
                        else if (mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault().Name == "Trunk")
                        {
                            dl = DoorLocation.Trunk;
                        }
                        mainViewModel.Connect.Select(device).DisplayDoors(dl);
                        await Task.Delay(2000);
                        mainViewModel.Connect.Select(device).ActivateDoor(dl);
                        await Task.Delay(6000);
                        device.Location = mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive).FirstOrDefault();
                        await Task.Delay(2000);
                    }

                    UpdateWindowTitle();
                    EnableSplashScreen(false);

                }

            }
            // Runs on every path, including when the dialog closed without a location.
            CheckActiveDoorLocation();
            createVehicleButton.IsEnabled = true;
            SetStatusChangeLocationsButton();
            // Turns the splash off again, because the splash set at the start is not cleared on
            // the default-vehicle path or when no location was picked.
            EnableSplashScreen(false);
        }

        /// <summary>
        /// Asks for confirmation before deleting the selected locations, after the same focus walk
        /// as the selection handlers. listToRemove only supplies the count shown in the prompt, and
        /// DeleteSelectedLocations does the removal itself.
        /// </summary>
        private void DeleteSelectedVehicles_Click(object sender, RoutedEventArgs e)
        {
            List<Location> listToRemove = new List<Location>();
            DependencyObject p = locationsGrid.Parent;
            while (p != null)
            {
                UIElement element = p as UIElement;
                if (element != null && element.Focusable)
                {
                    element.Focus();
                    break;
                }
                p = VisualTreeHelper.GetParent(p);
            }

            listToRemove.AddRange(mainViewModel.LocationViewModel.Locations.Where(x => x.IsSelected).ToList());

            if (DXMessageBox.Show("Are you sure you want to delete " + listToRemove.Count() + " Vehicles?", "Delete Vehicles?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                DeleteSelectedLocations();
            }
          
        }

        /// <summary>
        /// Archives the selected locations to a zip file chosen by the user, and can then delete
        /// them. Nothing happens beyond a message when no location is selected.
        /// </summary>
        private void ArchiveSelectedVehicles_Click(object sender, RoutedEventArgs e)
        {
            if (mainViewModel.LocationViewModel.Locations.Any(l => l.IsSelected))
            {
                EnableSplashScreenWithText(true, "Initializing Data Archive");

                DependencyObject p2 = locationsGrid.Parent;
                while (p2 != null)
                {
                    UIElement element = p2 as UIElement;
                    if (element != null && element.Focusable)
                    {
                        element.Focus();
                        break;
                    }
                    p2 = VisualTreeHelper.GetParent(p2);
                }


                var saveDialog = new Microsoft.Win32.SaveFileDialog
                {
                    InitialDirectory = "",
                    Filter = "Zip File | *.zip",
                    AddExtension = true,
                };

                var result = saveDialog.ShowDialog();
                if (result == true)
                {
                    // The export is judged by SaveSuccessful right after construction, so
                    // constructing ArchiveExportManager is what performs the write to the chosen
                    // file.
                    ArchiveExportManager archiveExporter = new ArchiveExportManager(saveDialog.FileName,mainViewModel);
                    if (archiveExporter.SaveSuccessful)
                    {

                        SetStatusText(PositiveColor, "Data successfully archived");
                        // Deletion is offered only after a successful archive and needs a second
                        // confirmation from the user.
                        if (DXMessageBox.Show("Data succesfully archived, do you want to delete your data from the tables?", "Delete Data?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            DeleteSelectedLocations();
                            SetStatusText(PositiveColor, "Locations succesfully deleted");
                        }
                    }
                    else
                    {
                        SetStatusText(ErrorColor, "Problem archiving data");
                        DXMessageBox.Show("Problem Archiving Data", "Problem Archiving Data", MessageBoxButton.OK);
                    }
                }
                // The splash is turned off whether the dialog was cancelled, the export failed, or
                // it succeeded.
                EnableSplashScreen(false);
            }
            else
            {
                // This branch never shows the splash, so nothing needs to be turned off here.
                DXMessageBox.Show("No Location Selected", "No location selected");
            }
        }


    }
}
