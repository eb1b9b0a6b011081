/*
 * Drives the main window's measurement grid and its delete and view commands.
 * measurementGrid_CustomColumnDisplayText adds units to cell text from the session settings. For
 * energy columns it first checks the row's CompleteMeasurement in FilteredMeasurements.
 * FilteredMeasurements_CollectionChanged rebuilds the columns, refreshes the grid and, on add or
 * remove, works out which data columns are visible and in what order; the shared autoupdate and
 * startup flags govern this, and autoUpdateButton_Click flips autoupdate. Door and measurement
 * deletion ask for confirmation through AlertQueue and are refused while any device has an active
 * session, and locationViewMode decides whether a door made active after a deletion is also
 * viewed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;

using EZMetrology.EZAnything;
using EZMetrology;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using Audit.Data.Models;
using Audit.Data.ViewModels;
using Audit.Converters;

using Microsoft.Win32;

using DevExpress.XtraPrinting;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Charts;
using System.ComponentModel;

using OfficeOpenXml;
using OfficeOpenXml.Style;

using MoreLinq;


namespace Audit
{
    public partial class MainWindow : DXRibbonWindow
    {

        /// <summary>
        /// Picks a cell's text from its column's field name: numbers get two decimals (n2) and a
        /// unit, with units read from App.SessionSettings on every call. The checks run in
        /// sequence, so a later match overwrites an earlier one. Any exception, such as a null
        /// Value in the TimeStamp, Vehicle or Location columns or a field name shorter than 14
        /// characters in the energy checks, ends in the empty catch and leaves the text as set so
        /// far.
        /// </summary>
        private void measurementGrid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            try
            {
                // For example, a value of 3.456 is shown as 3.46, then a space, then the
                // abbreviation Utility gives for the current speed units.
                if (e.Column.FieldName.Contains("EZ Speed") && e.Value != null) e.DisplayText = String.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits));

                if (e.Column.FieldName.Contains("EZ Pressure") && e.Column.FieldName.Contains("Peak") && e.Value != null)
                    e.DisplayText = String.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits));

                if (e.Column.FieldName.Contains("EZ Pressure") && e.Column.FieldName.Contains("Vacuum") && e.Value != null)
                    e.DisplayText = String.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits));

                // Pressure time columns use a fixed millisecond label instead of a unit from the
                // settings.
                if (e.Column.FieldName.Contains("EZ Pressure") && e.Column.FieldName.Contains("Time") && e.Value != null)
                    e.DisplayText = String.Format("{0:n2} {1}", e.Value, " ms");

                // An energy column gets its unit only when the row's CompleteMeasurement holds a
                // measurement from the same device whose type is Energy and whose raw value equals
                // the cell value exactly. Otherwise the grid's default text stays.
                if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("EnergyMeas") && e.Value != null)
                {
                    // The row is looked up by its ListSourceIndex in FilteredMeasurements; an
                    // index past the end gives null, and then no unit is added.
                    var test = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.ElementAtOrDefault(e.ListSourceIndex);

                    if (test != null)
                    {
                        // The device key is "EZ " plus the type text without its first two
                        // characters, then a space and the serial. For a type text of EZEnergy the
                        // key starts "EZ Energy " (10 characters), so it can equal the
                        // 14-character field prefix only when the serial is four characters long.
                        var m2 = test.Measurements.FirstOrDefault(m => (("EZ " + m.EZDevice_Type.ToString().Substring(2) + " " + m.EZDevice_Serial.ToString()) == e.Column.FieldName.Substring(0, 14)) && (m.Type == MeasurementType.Energy) && m.RawValue == (double)e.Value);

                        if (m2 != null)
                            e.DisplayText = String.Format("{0:n2} {1}", e.Value, "J");
                    }
                }

                if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("Force") && e.Value != null)
                {
                    var test = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.ElementAtOrDefault(e.ListSourceIndex);

                    if (test != null)
                    {
                        // Force cells are compared after the raw value is converted to the
                        // session's energy force units, so the cell must hold exactly that
                        // converted number for the unit to appear.
                        var m1 = test.Measurements.FirstOrDefault(m => (("EZ " + m.EZDevice_Type.ToString().Substring(2) + " " + m.EZDevice_Serial.ToString()) == e.Column.FieldName.Substring(0, 14)) && (m.Type == MeasurementType.Force) && UnitConverters.ConvertForceUnits(m.RawValue, App.SessionSettings.EnergyForceUnits) == (double)e.Value);

                        if (m1 != null)
                            e.DisplayText = String.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits));
                    }
                }
                    

                if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("Speed") && e.Value != null)
                {
                    var test = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.ElementAtOrDefault(e.ListSourceIndex);

                    if (test != null)
                    {
                        // Same match as for force, but converted with the energy speed units and
                        // labelled with their abbreviation.
                        var m0 = test.Measurements.FirstOrDefault(m => (("EZ " + m.EZDevice_Type.ToString().Substring(2) + " " + m.EZDevice_Serial.ToString()) == e.Column.FieldName.Substring(0, 14)) && (m.Type == MeasurementType.Speed) && UnitConverters.ConvertSpeedUnits(m.RawValue, App.SessionSettings.EnergySpeedUnits) ==  (double)e.Value);

                        if (m0 != null)
                            e.DisplayText = String.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits));
                    }
                }

                if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("Angle") && e.Value != null)
                {
                    var test = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.ElementAtOrDefault(e.ListSourceIndex);

                    if (test != null)
                    {
                        // Angles are compared on the raw value with no conversion and labelled in
                        // degrees.
                        var m3 = test.Measurements.FirstOrDefault(m => (("EZ " + m.EZDevice_Type.ToString().Substring(2) + " " + m.EZDevice_Serial.ToString()) == e.Column.FieldName.Substring(0, 14)) && (m.Type == MeasurementType.Angle) && m.RawValue == (double)e.Value);

                        if (m3 != null)
                            e.DisplayText = String.Format("{0:n2} {1}", e.Value, "deg");
                    }
                }

                // Kinetic columns use the general speed units, not the energy speed units.
                if (e.Column.FieldName.Contains("EZ Kinetic") && e.Value != null) e.DisplayText = String.Format("{0:n2} {1}", e.Value, Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits));

                // These three columns show the value's own ToString, which replaces any grid
                // formatting; a null value throws here and is caught below.
                if (e.Column.FieldName == "TimeStamp") e.DisplayText = e.Value.ToString();

                if (e.Column.FieldName == "Vehicle") e.DisplayText = e.Value.ToString();

                if (e.Column.FieldName == "Location") e.DisplayText = e.Value.ToString();
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Toggles autoupdate and swaps the button glyph. Turning it off changes nothing else; the
        /// column passes in FilteredMeasurements_CollectionChanged just stop hiding or reordering.
        /// </summary>
        private void autoUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (autoupdate)
            {
                ToggleAutoUpdateMeasurementsButton.LargeGlyph = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Toggle_Update_Off.png"));
                autoupdate = false;
                return;
            }
            else
            {
                // Turning it on first removes any grouping and shows every column. The next add or
                // remove event then hides data columns that have no value in any row.
                measurementGrid.ClearGrouping();

                measurementGrid.Columns.ForEach(c => c.Visible = true);

                autoupdate = true;

                ToggleAutoUpdateMeasurementsButton.LargeGlyph = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Toggle_Update_On.png"));

            }
        }
        

        private void selectAllMeasurements_Click(object sender, RoutedEventArgs e)
        {
            // Climbs from the grid's logical parent through its visual ancestors and focuses the
            // first focusable UIElement it meets, stopping there or when the tree runs out. Focus
            // is thus on an ancestor of the grid before the selection changes.
            for (DependencyObject depObj = measurementGrid.Parent; depObj != null; depObj = VisualTreeHelper.GetParent(depObj))
            {
                UIElement ctrl = depObj as UIElement;
                if (ctrl != null)
                {
                    if (ctrl.Focusable)
                    {
                        ctrl.Focus();
                        break;
                    }
                }
            }

            // The selection lives in the view model, so the grid is refreshed afterwards to show
            // it.
            mainViewModel.CompleteMeasurementsViewModel.SelectAllMeasurements();

            measurementGrid.RefreshData();
        }

        private void selectNoMeasurements_Click(object sender, RoutedEventArgs e)
        {
            // Same focus move as in selectAllMeasurements_Click, done before every measurement is
            // deselected.
            for (DependencyObject depObj = measurementGrid.Parent; depObj != null; depObj = VisualTreeHelper.GetParent(depObj))
            {
                UIElement ctrl = depObj as UIElement;
                if (ctrl != null)
                {
                    if (ctrl.Focusable)
                    {
                        ctrl.Focus();
                        break;
                    }
                }
            }

            mainViewModel.CompleteMeasurementsViewModel.DeselectAllMeasurements();

            measurementGrid.RefreshData();
        }

        private void invertSelectedMeasurements_Click(object sender, RoutedEventArgs e)
        {
            // Same focus move again, done before the selection is inverted.
            for (DependencyObject depObj = measurementGrid.Parent; depObj != null; depObj = VisualTreeHelper.GetParent(depObj))
            {
                UIElement ctrl = depObj as UIElement;
                if (ctrl != null)
                {
                    if (ctrl.Focusable)
                    {
                        ctrl.Focus();
                        break;
                    }
                }
            }

            mainViewModel.CompleteMeasurementsViewModel.InvertSelectedMeasuremetns();

            measurementGrid.RefreshData();
        }

        /// <summary>
        /// Runs on every change to FilteredMeasurements. The column set is rebuilt and the grid
        /// refreshed before any rows are read. An Add selects the first new item, updates the graph
        /// tabs for its device type and then recomputes column visibility. A Remove only recomputes
        /// column visibility.
        /// </summary>
        void FilteredMeasurements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PopulateMeasurementColumns();
            // Invoke at Send priority runs the refresh synchronously, so the row scans below see
            // the updated data.
            Application.Current.Dispatcher.Invoke(() => { this.measurementGrid.RefreshData(); }, System.Windows.Threading.DispatcherPriority.Send);

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems.Count > 0)
                {
                    // Only the first of the new items is selected and examined, even when several
                    // are added at once.
                    measurementGrid.SelectedItem = e.NewItems[0];

                    Console.WriteLine();

                    CompleteMeasurement cm = (CompleteMeasurement)e.NewItems[0];

                    // A measurement with no readings returns here, which skips the column pass,
                    // the reset of startup and the last refresh.
                    if(cm.Measurements.Count == 0)
                    {
                        return;
                    }

                    DeviceType ezType;

                    // Reads the type from the first reading's Device. If that throws
                    // NullReferenceException, a temporary EZDevice is built from the stored serial
                    // and type just to read its Type.
                    try
                     {
                    ezType = cm.Measurements.FirstOrDefault().Device.Type;
                    }
                    catch (NullReferenceException)
                    {
                        ezType = new EZDevice(cm.Measurements.FirstOrDefault().EZDevice_Serial, cm.Measurements.FirstOrDefault().EZDevice_Type, 0, "", null, null, null, null, null, false).Type;
                    }

                    // Speed and pressure always update the graph tabs. Energy does so only in
                    // Energy or CoF mode, and other device types leave them alone.
                    switch (ezType)
                    {
                        case DeviceType.EZSpeed:
                            HideorShowGraphFromMeasurements();
                            break;
                        case DeviceType.EZEnergy:

                            // if this is an energy we need to make sure that the graphtab is visible, since we know what mode we are in at this point hide/show it as needed
                            if (App.SessionSettings.EZEnergyMode == DeviceMode.Energy)
                            {
                                HideorShowGraphFromMeasurements();
                            }
                            else if (App.SessionSettings.EZEnergyMode == DeviceMode.CoF)
                            {
                                // In CoF mode both energy graph tabs are made visible before
                                // HideorShowGraphFromMeasurements decides the final state.
                                energyspeedgraphtab.Visibility = Visibility.Visible;
                                energyforcegraphtab.Visibility = Visibility.Visible;


                                HideorShowGraphFromMeasurements();
                            }
                            break;
                        case DeviceType.EZPressure:
                            HideorShowGraphFromMeasurements();
                            break;
                        default:
                            break;
                    }

                    // Keeps the focused row on the first selected row so that it matches the
                    // selection made above.
                    if (measurementGrid.GetSelectedRowHandles().Length != 0)
                        measurementTableView.MoveFocusedRow(measurementGrid.GetSelectedRowHandles()[0]);

                    // For a selected handle above zero, columns are only ever shown, never hidden:
                    // a data column becomes visible if it already was or the selected row has a
                    // value in it. With no selected row the column set is rebuilt below.
                    if (measurementGrid.GetSelectedRowHandles().Length != 0 && measurementGrid.GetSelectedRowHandles()[0] > 0)
                    {
                        foreach (var item in measurementGrid.Columns)
                        {
                            if (item.Header != null)
                            {
                                if (autoupdate)
                                {
                                    if (item.Visible || measurementGrid.GetRowValueAsync(measurementGrid.GetSelectedRowHandles()[0], item.FieldName).Result != null)
                                    {
                                        if (item.Header.ToString() != "Vehicle" && item.Header.ToString() != "Vin" && item.Header.ToString() != "Description" && item.Header.ToString() != "Location" && item.Header.ToString() != "TimeStamp" && item.Header.ToString() != "IsClosed" && item.Header.ToString() != "View Data" && item.Header.ToString() != "Data Downloaded" && item.Header.ToString() != "Curve" && item.Header.ToString() != "Status" && item.Header.ToString() != "View" && !startup)
                                        {
                                            item.Visible = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Rebuilds the column layout: e1 is the row cursor and a is the next
                        // visible position. Example: with Vehicle visible, an EZ Speed column that
                        // has a value in row 2 and an energy column with no values, Vehicle gets
                        // position 0, the speed column position 1, and the energy column stays
                        // hidden. Unlike the branch above, View Data and Data Downloaded are not
                        // in this exempt header list.
                        int e1 = 0;
                        int a = 0;

                        for (int i = 0; i < measurementGrid.Columns.Count(); i++)
                        {
                            GridColumn col = measurementGrid.Columns[i];
                            if (col.Header != null)
                            {
                                // Data columns are hidden unless some row has a value. Exempt
                                // headers, and every column while startup is set, keep their
                                // visibility but still take the next position when visible.
                                if (autoupdate && col.Header.ToString() != "Vehicle" && col.Header.ToString() != "Vin" && col.Header.ToString() != "Curve" && col.Header.ToString() != "Description" && col.Header.ToString() != "Location" && col.Header.ToString() != "TimeStamp" && col.Header.ToString() != "IsClosed" && col.Header.ToString() != "View" && col.Header.ToString() != "Status" && !startup)
                                {
                                    col.Visible = false;
                                    // Reads rows from handle 0 until GetRow returns null, blocking
                                    // on each value with Result. It stops at the first non-null
                                    // value, so a column is shown as soon as any row fills it.
                                    while (measurementGrid.GetRow(e1) != null)
                                    {
                                        if (measurementGrid.GetRowValueAsync(e1, col.FieldName).Result != null)
                                        {
                                            col.Visible = true;
                                            col.VisibleIndex = a;
                                            a++;
                                            break;
                                        }
                                        e1++;
                                    }

                                }
                                else if (autoupdate)
                                {
                                    if (col.Visible)
                                    {
                                        col.VisibleIndex = a;
                                        a++;
                                    }
                                }
                            }
                            // The row cursor starts again at 0 for every column.
                            e1 = 0;
                        }
                    }

                    // startup is cleared only after an Add with readings completes, so the first
                    // such event never hides or shows columns.
                    if (startup)
                        startup = false;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // After a removal the same scan runs over the remaining rows, so a column left
                // with no values is hidden and the visible columns are packed again.
                int e1 = 0;
                int a = 0;

                for (int i = 0; i < measurementGrid.Columns.Count(); i++)
                {
                    GridColumn col = measurementGrid.Columns[i];
                    if (col.Header != null)
                    {
                        if (autoupdate && col.Header.ToString() != "Vehicle" && col.Header.ToString() != "Vin" && col.Header.ToString() != "Description" && col.Header.ToString() != "Location" && col.Header.ToString() != "TimeStamp" && col.Header.ToString() != "IsClosed" && col.Header.ToString() != "Curve" && col.Header.ToString() != "View" && col.Header.ToString() != "Status" && !startup)
                        {
                            col.Visible = false;
                            while (measurementGrid.GetRow(e1) != null)
                            {
                                if (measurementGrid.GetRowValueAsync(e1, col.FieldName).Result != null)
                                {
                                    col.Visible = true;
                                    col.VisibleIndex = a;
                                    a++;
                                    break;
                                }
                                e1++;
                            }

                        }
                        else if (autoupdate)
                        {
                            if (col.Visible)
                            {
                                col.VisibleIndex = a;
                                a++;
                            }
                        }
                        e1 = 0;
                    }
                }
            }
            // A last refresh applies the visibility and position changes made above.
            measurementGrid.RefreshData();
        }

        /// <summary>
        /// Deletes the door selected in locationsGrid after confirmation, and is refused while any
        /// device has an active session. The window is disabled and a progress panel shown while it
        /// runs; both are restored and canDelete is set to true whether deletion succeeds or fails.
        /// </summary>
        private async void ExecutedDeleteLocationCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (!mainViewModel.Connect.Devices.Any(m => m.SessionActive == true))
            {
                AlertQueue.Enqueue(new AlertInfo()
                {
                    Title = "Attention",
                    Caption = "Are you sure you want to delete this door?",
                    ButtonOptions = MessageBoxButton.YesNo,
                    CallBack = async r =>
                    {
                        if (r == MessageBoxResult.Yes)
                        {
                            var selectedListIndex = 0;

                            progressControl.Visibility = Visibility.Visible;
                            progressTextblock.Text = "Deleting... Please Wait";
                            this.IsEnabled = false;

                            try
                            {
                                // The first selected row handle is turned into a list index and
                                // used on Locations.Local, so the grid's list order must match
                                // that collection. With no row selected, indexing the empty handle
                                // array throws and the catch reports the problem.
                                selectedListIndex = locationsGrid.GetListIndexByRowHandle(locationsGrid.GetSelectedRowHandles()[0]);

                                EZMetrology.EZAnything.Data.Models.Location l = mainViewModel.DataContext.Locations.Local[selectedListIndex];

                                // Viewed and active flags are cleared before deletion, and
                                // clearing the active flag also drops the view model's
                                // SelectedLocation.
                                if (l.IsViewed == true)
                                {
                                    l.IsViewed = false;
                                }

                                if (l.IsActive == true)
                                {
                                    l.IsActive = false;
                                    mainViewModel.LocationViewModel.SelectedLocation = null;
                                }

                                // Title, chart lines and both grids are updated only after the
                                // deletion completes.
                                await mainViewModel.DeleteLocation(selectedListIndex);


                                UpdateWindowTitle();
                                UpdateSpeedChartLines();
                                UpdateEnergyChartLines();


                                locationsGrid.RefreshData();
                                measurementGrid.RefreshData();


                                // If doors remain but none is active, the first becomes active. It
                                // is also viewed and shown only when locationViewMode is "active".
                                if (mainViewModel.LocationViewModel.Locations.Any())
                                {
                                    if (!mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive == true))
                                    {
                                        mainViewModel.LocationViewModel.Locations.FirstOrDefault().IsActive = true;
                                        // Its vehicle becomes the one active vehicle with it, so
                                        // the door menu adds doors to the vehicle shown.
                                        mainViewModel.LocationViewModel.Vehicles.Local.Where(v => v.IsActive == true).ForEach(v => v.IsActive = false);
                                        mainViewModel.LocationViewModel.Locations.FirstOrDefault().Vehicle.IsActive = true;
                                        if(locationViewMode == "active")
                                        {
                                            mainViewModel.LocationViewModel.Locations.FirstOrDefault().IsViewed = true;
                                            // Viewing the new active door also sets
                                            // SelectedLocation to a new ExpLocation and reapplies
                                            // the "active" view through its button handler.
                                            mainViewModel.LocationViewModel.SelectedLocation = new ExpLocation(mainViewModel.LocationViewModel.Locations.FirstOrDefault());
                                            viewActiveButton_Click(sender, e);
                                        }
                                    }
                                }

                                // Each label falls back to a placeholder when no door is active;
                                // the door label's text is then used to pick the door image.
                                ActiveDoorVehicle.Text = mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive == true) ? mainViewModel.LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault().Vehicle.Name.ToString() : "No Active Vehicle";
                                ActiveDoorLocation.Text = !mainViewModel.LocationViewModel.Locations.Any(m => m.IsActive == true) ? "No Active Door" : mainViewModel.LocationViewModel.Locations?.Where(m => m.IsActive == true).FirstOrDefault().Name.ToString();
                                ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);
                                CheckActiveDoorLocation();
                                SetStatusText(PositiveColor, "Door deleted");
                            }
                            catch
                            {
                                SetStatusText(ErrorColor, "Problem deleting door");
                            }

                            // Runs after both the success and the failure path, so the window is
                            // enabled again even if deletion fails.
                            progressControl.Visibility = Visibility.Collapsed;
                            this.IsEnabled = true;
                            canDelete = true;
                        }
                    }
                });

            }
            else
            {
                AlertQueue.Enqueue(new AlertInfo() { Title = "Attention", Caption = "Cannot delete a Door while in an active session.", ButtonOptions = MessageBoxButton.OK });
            }
        }

        /// <summary>
        /// The confirmation's callback is OnDeleteMeasurementConfirmed.
        /// </summary>
        private void ExecutedDeleteMeasurementCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Like door deletion: refused while any device has an active session; otherwise
            // OnDeleteMeasurementConfirmed does the work once the user answers.
            if (!mainViewModel.Connect.Devices.Any(m => m.SessionActive == true))
            {
                AlertQueue.Enqueue(new AlertInfo()
                {
                    Title = "Attention",
                    Caption = "Are you sure you want to delete this measurement?",
                    ButtonOptions = MessageBoxButton.YesNo,
                    CallBack = OnDeleteMeasurementConfirmed
                });
            }
            else
            {
                AlertQueue.Enqueue(new AlertInfo() { Title = "Attention", Caption = "Cannot delete a Measurement while in an active session.", ButtonOptions = MessageBoxButton.OK });
            }
        }

        // view controls

        private async void viewNoneButton_Click(object sender, RoutedEventArgs e)
        {
            // Both view buttons are disabled and the loading panel shown only while
            // ViewNoLocations runs, then restored.
            viewAllButton.IsEnabled = false;
            viewNoneButton.IsEnabled = false;
            locationsGrid.ShowLoadingPanel = true;
            ViewNoLocations();
            viewAllButton.IsEnabled = true;
            viewNoneButton.IsEnabled = true;
            locationsGrid.ShowLoadingPanel = false;

            // With the mode set to "none", a door made active after a later deletion is not marked
            // as viewed.
            locationViewMode = "none";
            // The graph tabs are recomputed for the now empty view.
            HideorShowGraphFromMeasurements();
        }
    }
}
