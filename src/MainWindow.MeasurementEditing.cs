using DevExpress.Xpf.Ribbon;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using EZMetrology.EZAnything.Data.Models;
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using System.Windows.Media;
using Audit.Data.ViewModels;
using Audit.CustomDialogs;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Docking;
using MahApps.Metro.Controls;
using System.IO.Ports;
using EZMetrology.DRM;
using DevExpress.Xpf.Charts;
using System.IO.Compression;


namespace Audit
{
    /// <summary>
    /// A Window that displays all reports. It also shows a table containing all previously generated
    /// reports in ascending date order.
    /// Popluates itself with views for the location and report Managers.
    /// </summary>
    /// 
    public partial class MainWindow : DXRibbonWindow
    {
        /// <summary>
        /// Toggles the chosen measurement's curve and turns every other measurement's curve off, so
        /// at most one curve is graphed at a time. The grid is disabled behind a loading panel
        /// until the charts are refreshed.
        /// </summary>
        private async void ShowData_Click(object sender, RoutedEventArgs e)
        {

          
            // Kept so the same tab can be brought back after the graphs are shown or hidden.
            var tabItem = graphTabControl.SelectedItem;
           
            //Get seleced curve 
            int selectedrow = measurementGrid.GetListIndexByRowHandle(measurementGrid.GetSelectedRowHandles()[0]);
            CompleteMeasurement selectedMeasurment = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[selectedrow];
            SetPressureSeriesNames(selectedMeasurment);
            
            
            measurementGrid.ShowLoadingPanel = true;
            measurementGrid.IsEnabled = false;


            if (selectedMeasurment.ShowCurve)
            {
                selectedMeasurment.ShowCurve = false;//We want to unselect selected item
            }
            else
            {
                
                selectedMeasurment.ShowCurve = true;
            }
            // Only a measurement that was just switched on is graphed; switching one off goes
            // straight to clearing the others.
            if (selectedMeasurment.ShowCurve)   //If selected curve is on
            {

                if (selectedMeasurment.HasCurveData) //Check if there is curve data 
                {
                    //asnc graph measurment id 

                    await mainViewModel.CompleteMeasurementsViewModel.GraphCurvesAsync(selectedMeasurment.Id).ContinueWith(UpdateChartsOnceGraphed);      //Update when not busy

                }
                else //If Selected curve has no measurment data 
                {

                    await mainViewModel.CompleteMeasurementsViewModel.GraphCurvesAsync(Guid.Empty).ContinueWith(UpdateChartsOnceGraphed); //Update when not busy
                    // Set back off after graphing, so a measurement without curve data never stays
                    // marked as shown.
                    selectedMeasurment.ShowCurve = false;
                }
            }

            //Dont graph unseleclted items
            foreach (CompleteMeasurement curve in mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements)
            {  
                if (curve.Id != selectedMeasurment.Id)
                {
                    curve.ShowCurve = false;
                }
            }
            measurementGrid.IsEnabled = true;
            measurementGrid.ShowLoadingPanel = false;

            // Commits the grid's active editor so the changed ShowCurve values reach the bound
            // items before graph visibility is recalculated.
            measurementTableView.PostEditor();

            HideorShowGraphFromMeasurements(); //Turns on all graphs with curves 
            ZoomOutInGraphs();
            // The earlier tab is reselected only when it is still visible and its header contains
            // "Curve".
            if (((DXTabItem)tabItem).Visibility==Visibility.Visible&& ((DXTabItem)tabItem).Header.ToString().Contains("Curve"))
            {
                graphTabControl.SelectedItem = tabItem;
               
            }
          
        }

        /// <summary>
        /// Continues a GraphCurvesAsync task. The continuation may run off the UI thread, so the
        /// chart update is sent back through the dispatcher; a graphing fault is logged and shown
        /// instead, and the charts are left as they were.
        /// </summary>
        private void UpdateChartsOnceGraphed(Task graphing)
        {
            if (graphing.IsFaulted)
            {
                Data.Logger.Log("curve graphing error", EZMetrology.LogType.Error, graphing.Exception);
                Application.Current.Dispatcher.Invoke(new Action(() => SetStatusText(WarningColor, "Curve data failed to load")));
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() => UpdateCharts()));
        }
        private void ShowData_UnClick(object sender, RoutedEventArgs e)
        {
            return;
        }

        

        private void editSelectedMeasurements_Click(object sender, RoutedEventArgs e)
        {
            // Without the DBSetup feature only a warning is shown and no window opens.
            if(!listLicTypes.Contains(AuditFeature.DBSetup))
            {
                SetStatusText(WarningColor, "You are required to have a database liscence module to use this feature");
                return;
            }
            EditMeasurement editMeaurement = new EditMeasurement(mainViewModel);
            DXWindow editmeasurementWindow = new DXWindow
            {
                Title = "ReAssign Measurements To Another Vehicle",
                Content = editMeaurement
            };
            Theme newtheme = new Theme("DRADAVO", "DevExpress.Xpf.Themes.DRADAVO.v14.2", "Custom Themes");
            ThemeManager.SetTheme(editmeasurementWindow, newtheme);
            // The handler is attached before ShowDialog, which blocks until the window closes, so
            // it runs before this method returns.
            editmeasurementWindow.Closed += editmeasurement_Closed;
            // The owner must be set for CenterOwner to centre the dialog over this window.
            editmeasurementWindow.Owner = this;
            editmeasurementWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            editmeasurementWindow.ShowDialog();
            
        }

       

        private async void deleteSelectedMeasurements_Click(object sender, RoutedEventArgs e)
        {
            //Reset Focus.  Strange bug out there
            DependencyObject parent = measurementGrid.Parent;

            // Moves focus to the nearest focusable ancestor, so focus leaves the grid before the
            // confirmation box appears.
            while (parent != null)
            {
                UIElement elemParent = parent as UIElement;
                if (elemParent != null && elemParent.Focusable)
                {
                    elemParent.Focus();
                    break;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            // Nothing is changed unless the user answers Yes.
            if( DXMessageBox.Show("Would you like to delete these measurements?", "Delete Measurments?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {

                    mainViewModel.CompleteMeasurementsViewModel.GetSelectedMeasurementsIndex();

                    List<CompleteMeasurement> selectedMeasurment = mainViewModel.CompleteMeasurementsViewModel.GetSelectedMeasurements();
                    foreach (var measurement in selectedMeasurment)
                    {

                        // Deletions are awaited one at a time, so they never overlap.
                        await mainViewModel.DeleteMeasurementByMes(measurement);
                    }

                    // The database is saved once, after all deletions. An exception anywhere in
                    // this block skips the save and the chart refresh and only sets the warning
                    // status.
                    Application.Current.Dispatcher.Invoke(new Action(() => mainViewModel.SaveDatabase()));
                    UpdateEnergyChartLines();
                    UpdateSpeedChartLines();
                    locationsGrid.RefreshData();
                    measurementGrid.RefreshData();
                    HideorShowGraphFromMeasurements();

                    SetStatusText(PositiveColor, "Measurements deleted");
                }
                catch (System.Exception)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => SetStatusText(WarningColor, "Measurements failed to delete")));
                }
                // These resets run whether the delete succeeded or failed.
                progressControl.Visibility = Visibility.Collapsed;
                IsEnabled = true;

                canDelete = true;
                mainViewModel.CompleteMeasurementsViewModel.DeselectAllMeasurements();
            }
        }

        private void btnEditSelectedVehicles_Click(object sender, RoutedEventArgs e)
        {
            if (!listLicTypes.Contains(AuditFeature.DBSetup))
            {
                SetStatusText(WarningColor, "You are required to have a database license module to use this feature");
                return;
            }
            EditLocation editVehicle = new EditLocation(mainViewModel);
            DXWindow editlocationWindow = new DXWindow
            {
                Title = "Manage Locations",
                Content = editVehicle,
                Height =300,
                Width = 500
            };

            Theme newtheme = new Theme("DRADAVO", "DevExpress.Xpf.Themes.DRADAVO.v14.2", "Custom Themes");
            ThemeManager.SetTheme(editlocationWindow, newtheme);
            editlocationWindow.Closed += editLocations_closed;
            editlocationWindow.Owner = this;
            editlocationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            editlocationWindow.ShowDialog();

            
        }

        /// <summary>
        /// The index must be valid for Locations. Being async void, this cannot be awaited and its
        /// exceptions do not reach the caller.
        /// </summary>
        private async void FilterMeasurments(int index)
        {
            await mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(mainViewModel.LocationViewModel.Locations[index]);
        }
        #region User modified data
        private void editLocations_closed(object sender, EventArgs e)
        { 
            mainViewModel.SaveDatabaseAsync();
            DXWindow editWindow = (DXWindow)sender;

            ResetIsSelected();
        }

        private void editmeasurement_Closed(object sender, EventArgs e)
        {
           
            // The save runs before the cancel check, so it happens even when the dialog was
            // cancelled.
            mainViewModel.SaveDatabaseAsync();

            if (((EditMeasurement)((DXWindow)sender).Content).ClosedByCancel)
            {
                return;
            }

            // Handles come in on-screen order, including rows inside collapsed groups.
            List<int> DataRowHandles  = GetDataRowHandles(locationsGrid);

            List<List<string>> griddata = new List<List<string>>();

            for (int i = 0; i < DataRowHandles.Count; i++)
            {
                List<string> listrow = new List<string>();

                foreach (var column in locationsGrid.Columns)
                {
                    var value = locationsGrid.GetCellValue(DataRowHandles[i], column);

                    // Null cells are kept as null, so positions within listrow match the
                    // columns.
                    if (value == null) listrow.Add(null);
                    else
                    {
                        listrow.Add(value.ToString());
                    }
                }
                griddata.Add(listrow);
            }
            List<bool> isviewedlist = new List<bool>();
            int index = 0;
            foreach (var row in griddata)
            {
                bool isviewed = Convert.ToBoolean(row[1]);
                isviewedlist.Add(isviewed);
                index++;
            }

           
            //Removes U. Vehicle Location if Empty 
            bool v = false;
            foreach (var item in mainViewModel.LocationViewModel.Locations)
            {
       
                // Matched by its vehicle's exact name, and only when no measurements are left in it.
                if (item.Vehicle.Name == "Unassigned Vehicle" && item.Measurements.Count <= 0)
                {
               
                    v = true;
                }
               
            }
            if (v)
            {
                // Only the first location with this name is removed.
                mainViewModel.LocationViewModel.Locations.Remove(mainViewModel.LocationViewModel.Locations.Where(x => x.Vehicle.Name == "Unassigned Vehicle").FirstOrDefault());
                // Its ExpLocation goes too, so both lists still line up by index for DeleteLocation.
                mainViewModel.LocationViewModel.ExpLocations.Remove(mainViewModel.LocationViewModel.ExpLocations.Where(x => x.Vehicle.Name == "Unassigned Vehicle").FirstOrDefault());
            }



            mainViewModel.LocationViewModel.ViewNoLocations(true);

            // The grid is detached while the collection is cleared, then bound again to the same,
            // now empty, collection.
            measurementGrid.ItemsSource = null;

            mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Clear();
            
            measurementGrid.ItemsSource = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements;

            mainViewModel.SaveDatabaseAsync();

            UpdateAll();
            ResetIsSelected();

            // Calls the view-active handler directly to refresh the view after the collections
            // were reset.
            viewActiveButton_Click(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Refreshes both grids, reapplies the four graph filters, then updates the charts and the
        /// window title.
        /// </summary>
        private void UpdateAll()
        {
            locationsGrid.RefreshData();
            measurementGrid.RefreshData();

            FilterEnergySpeedGraph(true);
            FilterEnergyForceGraph(true);
            FilterEnergyGraph(true);
            FilterSpeedGraph(true);

            ezenergyEnergyChart.UpdateData();
            ezEnergyForceChart.UpdateData();
            ezEnergySpeedChart.UpdateData();
            UpdateSpeedChartLines();

            UpdateSpeedChartLines();
            UpdateEnergyChartLines();
            ezSpeedChart.UpdateData();

            UpdateCharts();
            UpdateWindowTitle();

        }

        /// <summary>
        /// Clears selection on every measurement, not only the filtered ones, and on every
        /// location.
        /// </summary>
        private void ResetIsSelected()
        {
            foreach (var item in mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements)
            {
                item.IsSelected = false;
            }
            foreach (var item in mainViewModel.LocationViewModel.Locations)
            {
                item.IsSelected = false;
            }

           
        }

        /// <summary>
        /// isviewedlist is matched to Locations by position, so it needs at least one entry per
        /// location, in the same order.
        /// </summary>
        private async void ReselectViewed(List<bool> isviewedlist)
        {
            // The location grid is detached while IsViewed flags change and is bound again
            // afterwards.
            locationsGrid.ItemsSource = null;
            mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Clear();
            int viewedindex = 0;
            foreach (var item in mainViewModel.LocationViewModel.Locations)
            {
                item.IsViewed = isviewedlist[viewedindex];
                if (item.IsViewed)
                {
                    await mainViewModel.CompleteMeasurementsViewModel.FilterMeasurementsByLocation(mainViewModel.LocationViewModel.Locations[viewedindex]);
                }
                viewedindex++;

            }
            locationsGrid.RefreshData();
            locationsGrid.ItemsSource = mainViewModel.LocationViewModel.Locations;
            locationsGrid.RefreshData();
        }

        #endregion


        /// <summary>
        /// Used to get index to get rows in order when using grouping 
        /// https://www.devexpress.com/Support/Center/Question/Details/Q425622
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private List<int> GetDataRowHandles(DevExpress.Xpf.Grid.GridControl grid)
        {
            List<int> result = new List<int>();

            //iterate through 0->(VisibleRowCount -1)
            // these are positional indexes into the rows that are actually visible to the user
            for (int pos = 0; pos < grid.VisibleRowCount; pos++)
            {
                //convert positional index to row handle - 
                //the row handle is a unique identifier for a row within the grid
                int rowHandle = grid.GetRowHandleByVisibleIndex(pos);

                //the row handle may be a GroupRowHandle or a DataRowHandle
                //check if the row is a group
                if (grid.IsGroupRowHandle(rowHandle))
                {
                    if (grid.IsGroupRowExpanded(rowHandle))
                    {
                        //if we are expanded we'll catch the children as we iterate through the rows anyway
                    }
                    else
                    {
                        //if we are collapsed we need to manually probe the child rows
                        result.AddRange(GetDataRowHandlesInGroup(grid, rowHandle));
                    }
                }
                else result.Add(rowHandle);
            }
            return result;
        }
        /// <summary>
        /// Used to get index to get rows in order when using grouping 
        /// https://www.devexpress.com/Support/Center/Question/Details/Q425622
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="groupRowHandle"></param>
        /// <returns></returns>
        private List<int> GetDataRowHandlesInGroup(DevExpress.Xpf.Grid.GridControl grid, int groupRowHandle)
        {
            List<int> result = new List<int>();
            //iterate through the children of the group row
            for (int pos = 0; pos < grid.GetChildRowCount(groupRowHandle); pos++)
            {
                //get the row handle of the child
                //it doesn't need the positional index because the children are already ordered
                int rowHandle = grid.GetChildRowHandle(groupRowHandle, pos);

                //check if the child (or any of its children recursively) is a group, and recurse
                if (grid.IsGroupRowHandle(rowHandle))
                {
                    // Recursion covers groups nested to any depth.
                    result.AddRange(GetDataRowHandlesInGroup(grid, rowHandle));
                }
                else result.Add(rowHandle); //add the data row handle to the result
            }
            return result;
        }
    }
}
