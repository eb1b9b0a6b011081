/*
 * Handles the main window's actions for deleting locations, exporting and importing data, and
 * keeping the vehicles grid's edits and display text in step with the view model. Deleting
 * collects the list positions of the selected locations, removes them through the view model from
 * the highest position down, then refreshes the grids, charts and active-door labels and makes a
 * location active again. Grid and chart exports ask for a target file through a save dialog and
 * then hand the work to the grid view or the view model. After an IOException, the grid export
 * handlers call themselves again so the user can choose a file once more. Import runs on a
 * background task, and the app restarts when it succeeds.
 */
using Audit.Data;
using Audit.Data.Events;
using Audit.Data.Models;
using Audit.Data.ViewModels;
using DevExpress.Data;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using EZMetrology;
using EZMetrology.DRM;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using MahApps.Metro.Controls;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf = System.Windows;
using XtraPrinting = DevExpress.XtraPrinting;
using Audit.Converters;

namespace Audit
{
    public partial class MainWindow : DXRibbonWindow
    {
        #region EventHandlers
        /// <summary>
        /// Removes every selected location and then repairs the state that depended on it. The
        /// order of steps matters: positions are gathered first and deleted afterwards, so the
        /// Locations collection is not changed while the Where query is still enumerating it. Next
        /// the grids and labels are refreshed. Last, a location is activated again so that one is
        /// left active whenever any remain.
        /// </summary>
        private async void DeleteSelectedLocations()
        {
            // List positions of the locations to delete, captured before any removal shifts the
            // list.
            var removedLocations = new List<int>();

            foreach (var loc in this.mainViewModel.LocationViewModel.Locations.Where(x => x.IsSelected))
            {
                    // A location being removed is no longer viewed or active. If it was the active
                    // one, the selection is cleared so nothing keeps pointing at a removed item.
                    if (loc.IsViewed == true)
                    {
                        loc.IsViewed = false;
                    }
                    if (loc.IsActive == true)
                    {
                        loc.IsActive = false;
                        this.mainViewModel.LocationViewModel.SelectedLocation = null;
                    }
                // IndexOf finds the location's current position, which is what DeleteLocation
                // takes.
                int index = this.mainViewModel.LocationViewModel.Locations.IndexOf(loc);
                    removedLocations.Add(index);
            }

            //make sure we remove the items in reverse order by index (from the bottom of the list)
            var removedLocationsSorted = removedLocations.OrderByDescending(x => x).ToList();
            // Deleting from the highest position down keeps the lower positions valid. For
            // example, with positions 1 and 3 selected, removing 1 first would move the old item 3
            // to position 2, so 3 would then hit the wrong item or run past the end.
            foreach(var removedLocation in removedLocationsSorted)
            {
                await this.mainViewModel.DeleteLocation(removedLocation);
            }

            // The view is reset and the window title and both chart line sets are rebuilt, since
            // any of them may still reflect the deleted locations.
            ViewNoLocations();
            UpdateWindowTitle();
            UpdateSpeedChartLines();
            UpdateEnergyChartLines();

            locationsGrid.RefreshData();
            measurementGrid.RefreshData();

            // The label shows the vehicle name of the first active location, or "No Active
            // Vehicle" when none is active.
            ActiveDoorVehicle.Text = this.mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive) ? this.mainViewModel.LocationViewModel.Locations
                .Where(m => m.IsActive)
                .FirstOrDefault().Vehicle.Name.ToString() : "No Active Vehicle";

            // Same rule for the door label: the first active location's name, or "No Active Door".
            ActiveDoorLocation.Text = !this.mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive)
                ? "No Active Door"
                : this.mainViewModel.LocationViewModel.Locations?
                    .Where(m => m.IsActive)
                    .FirstOrDefault().Name.ToString();

            // The image is picked from the label text just set, so it has to follow the assignment
            // above.
            ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);
            CheckActiveDoorLocation();

            SetStatusText(this.PositiveColor, "Locations Deleted");
            //turn back on another location if one exists (prioritize the active location)
            if (this.mainViewModel.LocationViewModel.Locations.Any(x => x.IsActive))
            {
                // With more than one location active, all are switched off and only the first in
                // the list is switched on, viewed, and used to filter the measurements. With
                // exactly one active, nothing changes here.
                if(this.mainViewModel.LocationViewModel.Locations.Where(x => x.IsActive).Count() > 1)
                {
                    foreach(var loc in this.mainViewModel.LocationViewModel.Locations)
                    {
                        loc.IsActive = false;
                    }
                    this.mainViewModel.LocationViewModel.Locations[0].IsActive = true;
                    this.mainViewModel.LocationViewModel.Locations[0].IsViewed = true;

                    await this.mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(this.mainViewModel.LocationViewModel.Locations.First(l => l.IsActive));
                }
            }
            else if (this.mainViewModel.LocationViewModel.Locations != null && this.mainViewModel.LocationViewModel.Locations.Count() > 0
                )
            {
                // No location is active but some remain, so the first one becomes active and
                // viewed, and the measurement list is filtered to it.
                this.mainViewModel.LocationViewModel.Locations[0].IsActive = true;
                this.mainViewModel.LocationViewModel.Locations[0].IsViewed = true;

                await this.mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(this.mainViewModel.LocationViewModel.Locations.First(l => l.IsActive));
            }
            //Update ExpLocation
            if (this.mainViewModel.LocationViewModel.ExpLocations.Any(x => x.IsActive)) //Am I active if yes lets go to the if below
            {
                // ExpLocations follows the same rules. In addition, its first entry takes the
                // measurements of Locations[0] and becomes the SelectedLocation, so the two lists
                // are treated as matching by position.
                if (this.mainViewModel.LocationViewModel.ExpLocations.Where(x => x.IsActive).Count() > 1) // Is more than one active
                {
                    foreach (var expLocation in this.mainViewModel.LocationViewModel.ExpLocations) //Turn all ExpLocations off
                    {
                        expLocation.IsActive = false;
                    }
                    this.mainViewModel.LocationViewModel.ExpLocations[0].IsActive = true; //Turn the first one on the list back on
                    this.mainViewModel.LocationViewModel.ExpLocations[0].IsViewed = true; //Make it viewed
                    this.mainViewModel.LocationViewModel.ExpLocations[0].Measurements = this.mainViewModel.LocationViewModel.Locations[0].Measurements;
                    this.mainViewModel.LocationViewModel.SelectedLocation = this.mainViewModel.LocationViewModel.ExpLocations[0];
                }
            }
            else if (this.mainViewModel.LocationViewModel.ExpLocations != null && this.mainViewModel.LocationViewModel.ExpLocations.Count() > 0)
            {
                this.mainViewModel.LocationViewModel.ExpLocations[0].IsActive = true;
                this.mainViewModel.LocationViewModel.ExpLocations[0].IsViewed = true;
                this.mainViewModel.LocationViewModel.ExpLocations[0].Measurements = this.mainViewModel.LocationViewModel.Locations[0].Measurements;
                this.mainViewModel.LocationViewModel.SelectedLocation = this.mainViewModel.LocationViewModel.ExpLocations[0];
                
            }
            // Runs last, after the active location and measurement filter have settled, so the
            // graph visibility reflects the final state.
            HideorShowGraphFromMeasurements();
        }
        /// <summary>
        /// Writes the selected locations to a zip archive chosen by the user. A splash screen
        /// covers the work, and the status bar reports the result.
        /// </summary>
        private void ExportSelectedVehicles_Click(object sender, RoutedEventArgs e)
        {
            if (this.mainViewModel.LocationViewModel.Locations.Any(l => l.IsSelected))
            {
                //First set up a splash screen to say that we are currently exporting the right data
                EnableSplashScreenWithText(true, "Initializing Vehicle Archive");

                //This code blurs the data grid control if it is a data editor
                DependencyObject parent = locationsGrid.Parent;
                // Walks up from the grid's parent and focuses the first focusable ancestor, moving
                // focus out of the grid before the export reads the data.
                while (parent != null)
                {
                    if (parent is UIElement && ((UIElement)parent).Focusable)
                    {
                        ((UIElement)parent).Focus();
                        break;
                    }

                    parent = VisualTreeHelper.GetParent(parent);
                }

                //Create the save dialog for the archive
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                // The dialog is limited to .zip. AddExtension lets the dialog add the extension
                // when the user types a bare name.
                dlg.InitialDirectory = "";
                dlg.Filter = "Zip file | *.zip";
                dlg.AddExtension = true;
                // When the dialog is cancelled, the splash screen is turned off again before
                // returning, so the window does not stay covered.
                if (dlg.ShowDialog() != true)
                {
                    EnableSplashScreen(false);
                    return;
                }

                // The export runs inside the ArchiveExportManager constructor, and SaveSuccessful
                // is read right after it.
                var archiveExporter = new ArchiveExportManager(dlg.FileName, mainViewModel);

                if (archiveExporter.SaveSuccessful)
                {
                    SetStatusText(this.PositiveColor, "Successfully Exported");
                }
                else
                {
                    SetStatusText(this.ErrorColor, "Could Not Successfully Export Data");
                }
                //and finally, disable the splashscreen so we can start using the app
                EnableSplashScreen(false);

            }
            else
            {
                // Nothing is exported when no row is ticked; a message box says so instead.
                DXMessageBox.Show("No Location Selected", "No location selected");
            }
        }
        /// <summary>
        /// Imports a zip archive into the app and restarts it on success. PermaSplashScreen is set
        /// before the file dialog opens and cleared on every outcome: cancel, failed import, or
        /// success.
        /// </summary>
        public void ImportDatabaseFile_Click(object sender, RoutedEventArgs e)
        {
            //reprogram a way to show a splash screen for importing data so the person cannot
            //see the app until we restart. Tie it to a function that says that means it shoudln't
            //be closed after initialization like the initializationtesting videos do
            EnableSplashScreenWithText(true, "Select file to import");
            PermaSplashScreen = true;

            // This uses the Windows Forms file dialog, which returns a DialogResult and not a
            // nullable bool.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = "Select Zip File";
            dlg.DefaultExt = ".zip";
            dlg.Filter = "Zip Files (.zip)|*.zip";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fullpath = dlg.FileName;
                bool imported = false;
                // The import runs on a background task so the UI thread stays free to show the
                // splash progress through ImportUpdated.
                Task.Factory.StartNew(() =>
                { 
                    var importer = new ArchiveImportManager();
                    importer.ProgressChanged += this.ImportUpdated;
                    importer.StartImport(fullpath, this.mainViewModel);
                    // A closure carries the result out of the task. If StartImport throws, this
                    // line is never reached, imported stays false, and the continuation reports an
                    // invalid ZIP.
                    imported = importer.SuccessfullImport;
                })
                    .ContinueWith(importTask =>
                    {
                        // ContinueWith runs whether or not the task faulted. Dispatcher.Invoke
                        // moves the message boxes and splash changes back onto the UI thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (imported)
                            {
                                PermaSplashScreen = false;
                                var result = DXMessageBox.Show("Data Successfully Imported. Press ok to restart",
                                        "Restart Warning", MessageBoxButton.OK);

                                if (result == MessageBoxResult.OK)
                                {
                                    // Restart starts a new instance, and Environment.Exit ends
                                    // this process straight away with exit code 1.
                                    System.Windows.Forms.Application.Restart();
                                    Environment.Exit(1);
                                }
                            }
                            else
                            {
                                PermaSplashScreen = false; EnableSplashScreenWithText(false, "");
                                DXMessageBox.Show("Invalid ZIP file. Data importing cancelled. ", "Invalid ZIP file", MessageBoxButton.OK);
                            }
                        }));
                    });

            }
            else
            {
                // this will take away the splashscreen if they do not open a new database
                PermaSplashScreen = false; EnableSplashScreenWithText(false, "");
            }
            // This runs right after the import task has been started, not after it finishes.
            SetStatusChangeLocationsButton();
        }
        /// <summary>
        /// Keeps the view model in step with edits in the locations grid. PostEditor commits the
        /// value in the active editor. The refresh then goes to the dispatcher from a pool thread,
        /// and it is awaited, so the branches below run only after the grid has refreshed.
        /// </summary>
        private async void locationTableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            this.locationTableView.PostEditor();
            
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    locationsGrid.RefreshData();
                }));
            });
            
            // Only three fields are acted on. IsActive has an empty branch, and other columns get
            // only the commit and refresh above.
            if (e.Column.FieldName == "IsSelected")
            {                
                // The edited row's handle is converted to a list index so it can index Locations,
                // and that location takes the new checkbox value.
                int selectedRow = locationsGrid.GetListIndexByRowHandle(e.RowHandle);
                this.mainViewModel.LocationViewModel.Locations[selectedRow].IsSelected = (bool)e.Value;
            }
            else if (e.Column.FieldName == "IsActive")
            {
            }
            else if (e.Column.FieldName == "Vehicle.Name")
            {
                UpdateWindowTitle();
                ezEnergySpeedChart.UpdateData();
                ezEnergyForceChart.UpdateData();
                ezSpeedChart.UpdateData();
                ezenergyEnergyChart.UpdateData();
                // The same list index is used for ExpLocations and Locations, so both lists must
                // hold the same locations in the same order. SaveChangesAsync then writes the
                // renamed vehicle through the data context.
                int i = locationsGrid.GetListIndexByRowHandle(e.RowHandle);
                this.mainViewModel.LocationViewModel.ExpLocations[i].Vehicle.Name = e.Value.ToString();
                this.mainViewModel.LocationViewModel.Locations[i].Vehicle.Name = e.Value.ToString(); 
                await this.mainViewModel.DataContext.SaveChangesAsync();
            }
        }
        /// <summary>
        /// Builds the text shown in the speed, energy and gap columns. Null values, and values
        /// whose default text is already "0", show as a plain "0".
        /// </summary>
        private void locationsGrid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "LowestClosedSpeedCopy")
            {

                if (e.DisplayText == "0" || e.Value == null)
                {
                    e.DisplayText = "0";
                }
                else if (e.Value.ToString().Contains("m/s") || e.Value.ToString().Contains("mm/s") || e.Value.ToString().Contains("ft/s"))
                {
                    e.DisplayText = e.Value.ToString();
                }
                else
                {
                    e.DisplayText = e.Value.ToString() + " " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
                }
            }
            else if (e.Column.FieldName == "LowestClosedEnergyCopy")
            {
                if (e.DisplayText == "0" || e.Value == null)
                {
                    e.DisplayText = "0";
                }
                else
                {
                    // Energy always gets "J". For a numeric value the n2 format gives two decimals
                    // with group separators, so 1234.5 shows as "1,234.50 J" in an en-US culture.
                    e.DisplayText = string.Format("{0:n2} {1}", e.Value, "J");
                }
            }
            else if (e.Column.FieldName == "EZKineticGapEnergy")
            {
                if (e.DisplayText == "0" || e.Value == null)
                {
                    e.DisplayText = "0";
                }
                else
                {
                    // Kinetic gap energy uses the unit from the session's KineticEnergyUnits
                    // setting, not a fixed "J".
                    e.DisplayText = string.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.KineticEnergyUnits));
                }
            }
            else if (e.Column.FieldName == "SpeedGapValueCopy")
            {
                if (e.DisplayText == "0" || e.Value == null)
                {
                    e.DisplayText = "0";
                }
                else if (e.Value.ToString().Contains("m/s") || e.Value.ToString().Contains("mm/s") || e.Value.ToString().Contains("ft/s"))
                {
                    e.DisplayText = e.Value.ToString();
                }
                else
                {
                    e.DisplayText = e.Value.ToString() + " " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
                }
            }
            else if (e.Column.FieldName == "EnergyGapValueCopy")
            {
                if (e.DisplayText == "0" || e.Value == null)
                {
                    e.DisplayText = "0";
                }
                else
                {
                    e.DisplayText = string.Format("{0:n2} {1}", e.Value, "J");
                }
            }
        }
        
        /// <summary>
        /// Converts the value with ConvertSpeedUnits, then formats it to two decimals followed by
        /// the unit abbreviation.
        /// </summary>
        private string FormatLocationsMeasurements(double value, UnitsOfMeasurement units)
        {
            return string.Format("{0:n2} {1}", UnitConverters.ConvertSpeedUnits(value,units), Utility.GetUnitAbbrevation(units));
        }

        /// <summary>
        /// Writes the texts the vehicles grid shows for a location. Only the Copy properties are
        /// written; the speeds are formatted in the session units, and the energies stay bare
        /// numbers that the grid gives "J".
        /// </summary>
        private void WriteLocationTexts(EZMetrology.EZAnything.Data.Models.Location loc)
        {
            loc.LowestClosedSpeedCopy = FormatLocationsMeasurements(loc.LowestClosedSpeed, App.SessionSettings.SpeedUnits);
            loc.SpeedGapValueCopy = FormatLocationsMeasurements(loc.SpeedGapValue, App.SessionSettings.SpeedUnits);
            loc.LowestClosedEnergyCopy = loc.LowestClosedEnergy.ToString();
            loc.EnergyGapValueCopy = loc.EnergyGapValue.ToString();
        }
        /// <summary>
        /// Exports the measurement grid's visible rows to CSV. The try block covers only the export
        /// call. An IOException, such as when the target file is open elsewhere, offers a retry;
        /// any other exception is shown with its type name as the title.
        /// </summary>
        private void exportMeasurementsCsvButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (measurementGrid.VisibleRowCount > 0)
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                {
                    Title = "Export As...",
                    Filter = "CSV File (*.csv)|*.csv"
                };
                bool? result = sfd.ShowDialog();

                if (result == true)
                {
                    try
                    {
                        ((TableView)measurementGrid.View).ExportToCsv(sfd.FileName, csvPrintOptions);
                    }
                    catch (IOException)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            bool tryAgain = true;

                            // The break ends the loop after a single prompt. Choosing OK calls
                            // this handler again, which opens a new save dialog. Cancel just
                            // returns.
                            while (tryAgain)
                            {
                                if (DXMessageBox.Show("You are trying to overwrite an open file\nIf you want to continue, please close the open file and hit ok or cancel to exit.", "Close open file", System.Windows.MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                                {
                                    tryAgain = false;
                                    exportMeasurementsCsvButton_ItemClick(sender, e);
                                }
                                break;
                            }

                        }));
                    }
                    catch (System.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().ToString(), System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }
            else
            {
                // This runs the message box through the dispatcher and discards its result.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return DXMessageBox.Show("No measurements available to export");
                });
            }
        }
        /// <summary>
        /// Exports the measurement grid to Excel. AutoWidth is turned off so that BestFitColumns
        /// can size each column to its content before export, and it is turned back on afterwards.
        /// Here the try block also covers the dialog and the empty-grid branch.
        /// </summary>
        private void exportMeasurementsExcelButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (measurementGrid.VisibleRowCount > 0)
                {
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                    {
                        Title = "Export As...",
                        Filter = "Excel File (*.xlsx)|*.xlsx"
                    };
                    bool? result = sfd.ShowDialog();

                    if (result == true)
                    {
                        ((TableView)measurementGrid.View).AutoWidth = false;
                        ((TableView)measurementGrid.View).BestFitColumns();
                        ((TableView)measurementGrid.View).ExportToXlsx(sfd.FileName, xlsxPrintOptions);
                        ((TableView)measurementGrid.View).AutoWidth = true;
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return DXMessageBox.Show("No measurements available to export");
                    });
                }
            }
            catch (IOException)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    bool tryAgain = true;

                    while (tryAgain)
                    {
                        if (DXMessageBox.Show("You are trying to overwrite an open file\nIf you want to continue, please close the open file and hit ok or cancel to exit.", "Close open file", System.Windows.MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            tryAgain = false;
                            // As in the CSV handler, OK starts the whole export again with a new
                            // save dialog.
                            exportMeasurementsExcelButton_ItemClick(sender, e);
                        }
                        break;
                    }
                    
                }));
            }
        }
        /// <summary>
        /// Exports the vehicles grid to CSV and confirms with "Export Complete". The message
        /// appears only if ExportToCsv returns without throwing.
        /// </summary>
        private void exportVehiclesCsvButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (locationsGrid.VisibleRowCount > 0)
                {
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                    {
                        Title = "Export As...",
                        Filter = "CSV File (*.csv)|*.csv"
                    };
                    bool? result = sfd.ShowDialog();

                    if (result == true)
                    {
                        ((TableView)locationsGrid.View).ExportToCsv(sfd.FileName, csvPrintOptions);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DXMessageBox.Show("Export Complete");
                        }));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return DXMessageBox.Show("No vehicles available to export");
                    });
                }
            }
            catch (IOException)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    bool tryAgain = true;
                    
                    while (tryAgain)
                    {
                        if (DXMessageBox.Show("You are trying to overwrite an open file\nIf you want to continue, please close the open file and hit ok or cancel to exit.", "Close open file", System.Windows.MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            tryAgain = false;
                            // A retry calls the handler again from the start, including the
                            // row-count check and the save dialog.
                            exportVehiclesCsvButton_ItemClick(sender, e); 
                        }
                        break;
                    }
                }));                
            }
        }
        /// <summary>
        /// Excel export of the vehicles grid. It uses the same fit-then-restore column width steps
        /// as the measurement Excel export, and the same retry on IOException.
        /// </summary>
        private void exportVehiclesExcelButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (locationsGrid.VisibleRowCount > 0)
                {
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                    {
                        Title = "Export As...",
                        Filter = "Excel File (*.xlsx)|*.xlsx"
                    };
                    bool? result = sfd.ShowDialog();

                    if (result == true)
                    {
                        ((TableView)locationsGrid.View).AutoWidth = false;
                        ((TableView)locationsGrid.View).BestFitColumns();
                        ((TableView)locationsGrid.View).ExportToXlsx(sfd.FileName, xlsxPrintOptions);
                        ((TableView)locationsGrid.View).AutoWidth = true;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DXMessageBox.Show("Export Complete");
                        }));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return DXMessageBox.Show("No vehicles available to export");
                    });
                }
            }
            catch (IOException)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    bool tryAgain = true;
                    
                    while (tryAgain)
                    {
                        if (DXMessageBox.Show("You are trying to overwrite an open file\nIf you want to continue, please close the open file and hit ok or cancel to exit.", "Close open file", System.Windows.MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            tryAgain = false;
                            exportVehiclesExcelButton_ItemClick(sender, e);
                        }
                        break;
                    }
                }));
            }
        }
        private void exportCurrentGraphButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // The point tabs have no curve export, so both buttons are disabled there. On any
            // other tab the buttons are only enabled, and only when the license list includes
            // CurveData. This method never disables them on those other tabs.
            var SelectedGraph = (GraphControlTab)this.graphTabControl.SelectedIndex;
            
            // The tab index is cast straight to GraphControlTab, so the enum's order has to match
            // the tab order in graphTabControl.
            switch (SelectedGraph)
            {
                case GraphControlTab.EZSpeedPoints:
                case GraphControlTab.EZEnergyPoints:
                case GraphControlTab.EZEnergySpeedPoints:
                case GraphControlTab.EZEnergyForcePoint:
                    this.exportCurrnetGraphCsvButton.IsEnabled = false;
                    this.exportCurrnetGraphExcelButton.IsEnabled = false;
                    break;
                default:
                    // On non-point tabs, both buttons stay as they were unless the license list
                    // has CurveData.
                    if (listLicTypes.Contains(AuditFeature.CurveData))
                    {
                        this.exportCurrnetGraphCsvButton.IsEnabled = true;
                        this.exportCurrnetGraphExcelButton.IsEnabled = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// Exports the curve shown on the current graph tab to CSV. Only the energy and pressure
        /// curve tabs do anything; the default case ignores the others.
        /// </summary>
        private async void exportCurrentGraphCsvButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var SelectedGraph = (GraphControlTab)this.graphTabControl.SelectedIndex;
            switch (SelectedGraph)
            {
                case GraphControlTab.EZEnergyCurve:
                    // The curve exported is the first filtered measurement with ShowCurve set. It
                    // is exported only if it has at least one energy measurement; otherwise the
                    // status bar warns that there is no data.
                    var energyMeasurements = this.mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.FirstOrDefault(m => m.ShowCurve);
                    if (energyMeasurements != null && energyMeasurements.GetNumberOfEnergyMeasurements() > 0)
                    {
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                        {
                            Title = "Export As...",
                            Filter = "CSV File (*.csv)|*.csv"
                        };
                        bool? result = sfd.ShowDialog();

                        if (result == true)
                        {
                            await this.mainViewModel.ExportEnergyData(true, sfd.FileName, energyMeasurements.Id);
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DXMessageBox.Show("Export Complete");
                            }));
                        }
                    }
                    else
                    {
                        SetStatusText(this.WarningColor, "No data to export");
                    }                    
                    break;
                case GraphControlTab.EZPressureCurve:
                    // For pressure, the measurement must also have HasCurveData, in addition to
                    // being shown as a curve.
                    var pressureMeasuremnts =
                        this.mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.FirstOrDefault(m =>
                            m.HasCurveData && m.ShowCurve);
                    if (pressureMeasuremnts != null && pressureMeasuremnts.GetNumberOfPressureMeasurements() > 0)
                    {
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                        {
                            Title = "Export As...",
                            Filter = "CSV File (*.csv)|*.csv"
                        };
                        bool? result = sfd.ShowDialog();

                        if (result == true)
                        {
                            // The view model writes the pressure data for this measurement's Id to
                            // the chosen file. "Export Complete" is shown only after that awaited
                            // call returns.
                            await this.mainViewModel.ExportPressureData(true, sfd.FileName, pressureMeasuremnts.Id);
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DXMessageBox.Show("Export Complete");
                            }));
                        }
                    }
                    else
                    {
                        SetStatusText(this.WarningColor, "No data to export");
                    }
                    break;
                default: break;
            }
        }
        #endregion
    }
}
