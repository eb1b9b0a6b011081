/*
 * Handles the EZ-Speed, EZ-Pressure and EZ-Energy unit and mode combo boxes. Each handler maps the
 * combo's SelectedIndex to a UnitsOfMeasurement value or mode in App.SessionSettings and updates
 * the matching axis titles. It then pushes the new setting to every connected device of that type,
 * reconfiguring initialized devices one at a time behind the splash screen, and refreshes
 * crosshair labels, graph data units, charts and the measurement grid from the new setting. The
 * CollectionChanged handlers redraw a chart and reset its axis ranges whenever its graph data
 * changes. The measurement grid handler keeps only one row's curve shown, and the status handlers
 * reset or report window status text.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using EZMetrology;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EntityState = System.Data.Entity.EntityState;

namespace Audit
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : DXRibbonWindow
	{
        #region Custom Methods
        /// <summary>
        /// Maps a device mode to the unit category to change. Displacement, Thickness and Gap give
        /// DistanceUnits, Pressure gives Pressure, and Speed plus any mode not listed (Energy and
        /// CoF, for example) fall to SpeedUnits.
        /// </summary>
        public ChangeDeviceUnits GetUnitsToChange(DeviceMode m)
        {
            switch (m)
            {
                case DeviceMode.Displacement:
                case DeviceMode.Thickness:
                    return ChangeDeviceUnits.DistanceUnits;    
                case DeviceMode.Gap:
                    return ChangeDeviceUnits.DistanceUnits;  
                case DeviceMode.Pressure:
                    return ChangeDeviceUnits.Pressure;
                case DeviceMode.Speed:
                    return ChangeDeviceUnits.SpeedUnits;
                default:
                    return ChangeDeviceUnits.SpeedUnits;
            }
        }

        #endregion

        #region Ez-Energy
        /// <summary>
        /// Only makes the speed axis visible. It does this on every selection change, whatever
        /// index was picked.
        /// </summary>
        private void ezenergyModeCombobox_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
            speedAxis.Visibility = Visibility.Visible;
		}
		private async void ezspeedUnitsCombobox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
            //Set the speed units.
            var indx = ezspeedUnitsCombobox.SelectedIndex;
            // Indices 0, 1 and 2 map to mm/s, m/s and ft/s. Any other index, such as -1 when the
            // combo is cleared, leaves the title and SpeedUnits unchanged, but the steps below
            // still run with the previous setting.
            switch (indx)
            {
                case 0:
                    speedTitle.Content = "Speed (mm/s)";
					App.SessionSettings.SpeedUnits = UnitsOfMeasurement.Mm;


                    break;
                case 1:
					speedTitle.Content = "Speed (m/s)";
					App.SessionSettings.SpeedUnits = UnitsOfMeasurement.M;
					break;
                case 2:
					speedTitle.Content = "Speed (ft/s)";
					App.SessionSettings.SpeedUnits = UnitsOfMeasurement.Feet;
					break;
            }

            //Loop through every device that is simple, specifically the Ez-Speeds
            foreach (var d in mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZSpeed))
			{
				// Units and mode go to every EZ-Speed device, connected or not, so an
				// uninitialized device picks them up later. Only initialized devices are
				// reconfigured right away.
				mainViewModel.Connect.Select(d).SetUnitsOfMeasurement(App.SessionSettings.SpeedUnits);
				mainViewModel.Connect.Select(d).SetMode(App.SessionSettings.EZSpeedMode);

				if (d.Status == InitializationStatus.Initialized)
				{
					// The await sits inside the loop, so devices are configured one after another.
					// With three initialized devices the splash screen flickers on and off about
					// three times over roughly three seconds.
					EnableSplashScreen(true);
					mainViewModel.Connect.Select(d).ConfigureDevice();
					await Task.Delay(1000);
					EnableSplashScreen(false);
					Console.WriteLine(d.Name);
				}
			}

            //Iterates through every measurment and sets the speed unit values.
            foreach (var item in mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData)
            {
                // Existing graph points take the new unit, so the chart and grid show them under
                // the selected unit.
                item.Unit = App.SessionSettings.SpeedUnits;
            }

            // Crosshair text is the series name, the value, then the unit abbreviation from
            // Utility. All four speed point series are given the same pattern.
            assumedclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
            closepointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
            lowestclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
            unclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.SpeedUnits);
			
            SetFocusedElementCB();
            ezSpeedChart.UpdateData();
            measurementGrid.RefreshData();

            //Convert location values
            foreach (var loc in mainViewModel.LocationViewModel.Locations)
            {
                // Location texts are rewritten for the new speed unit before the locations grid is
                // refreshed.
                WriteLocationTexts(loc);
            }
            locationsGrid.RefreshData();
            // Tolerance values are recomputed last, after every setting and grid reflects the new
            // unit.
            SetToleranceValues();
        }
        private async void ezpressureUnitsCombobox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
            var indx = ezpressureUnitsCombobox.SelectedIndex;
            // Indices 0 to 3 map to mbar, Pascal, mmHg and mmH2O. An unmatched index keeps the
            // previous PressureUnits.
            switch (indx)
            {
                case 0:
                    pressureTitle.Content = "Pressure (mbar)";
					App.SessionSettings.PressureUnits = UnitsOfMeasurement.Mbar;
					break;
                case 1:
					pressureTitle.Content = "Pressure (Pascal)";
					App.SessionSettings.PressureUnits = UnitsOfMeasurement.Pascal;
					break;
                case 2:
					pressureTitle.Content = "Pressure (mmHg)";
					App.SessionSettings.PressureUnits = UnitsOfMeasurement.Mmhg;
					break;
                case 3:
					pressureTitle.Content = "Pressure (mmH20)";
					App.SessionSettings.PressureUnits = UnitsOfMeasurement.MmH2O;
					break;
            }

            if(App.SessionSettings.EZPressureMode == DeviceMode.Pressure)
            {
                App.SessionSettings.PressureUnits = App.SessionSettings.PressureUnits;
            }

            foreach (var d in mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZPressure))
			{
				// Every EZ-Pressure device gets the current pressure units and EZPressureMode.
				// Only initialized ones are configured, each followed by a one-second pause under
				// the splash screen.
				mainViewModel.Connect.Select(d).SetUnitsOfMeasurement(App.SessionSettings.PressureUnits);
				mainViewModel.Connect.Select(d).SetMode(App.SessionSettings.EZPressureMode);

				if (d.Status == InitializationStatus.Initialized)
				{
					EnableSplashScreen(true);
					mainViewModel.Connect.Select(d).ConfigureDevice();
					await Task.Delay(1000);
					EnableSplashScreen(false);
				}
			}

			// Every series in the pressure diagram is cast to LineSeries2D, so any other series
			// type there would throw. The label shows the pressure value to two decimals with the
			// unit abbreviation, and the argument as time in seconds to two decimals.
			ezPressureChart.Diagram.Series.ForEach(s => ((LineSeries2D)s).CrosshairLabelPattern = "{S}: Pressure = {V:#.00} " + Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits) + " - Time: {A:#.00} sec");
			measurementGrid.RefreshData();
			ezPressureChart.UpdateData();
			UpdateCharts();
			SetFocusedElementCB();
            UpdatePressureLineValues();
            UpdateCharts();
			
		}
		private async void ezenergyModeCombobox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			var s = (DevExpress.Xpf.Editors.ComboBoxEdit)sender;

			// Selection picks both mode and device units. 0 is Displacement with no units, 1 is
			// Thickness using the force units, 2 is Speed using the speed units, 3 is Energy in
			// Joule, and 4 is CoF with no units.
			switch (ezenergyModeCombobox.SelectedIndex)
			{
				case 0:
					App.SessionSettings.EnergyUnits = UnitsOfMeasurement.None;
					App.SessionSettings.EZEnergyMode = DeviceMode.Displacement;
					break;
				case 1:
					App.SessionSettings.EnergyUnits = App.SessionSettings.EnergyForceUnits;
					App.SessionSettings.EZEnergyMode = DeviceMode.Thickness;
					break;
				case 2:
					App.SessionSettings.EnergyUnits = App.SessionSettings.EnergySpeedUnits;
					App.SessionSettings.EZEnergyMode = DeviceMode.Speed;
					break;
                case 3:
                    App.SessionSettings.EnergyUnits = UnitsOfMeasurement.Joule;
                    App.SessionSettings.EZEnergyMode = DeviceMode.Energy;
                    break;
                case 4:
                    App.SessionSettings.EnergyUnits = UnitsOfMeasurement.None;
                    App.SessionSettings.EZEnergyMode = DeviceMode.CoF;
                    break;
            }
            // Tolerances are recomputed from the new mode before any device is told about it.
            SetToleranceValues();
			foreach (var d in mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZEnergy))
			{
				mainViewModel.Connect.Select(d).SetUnitsOfMeasurement(App.SessionSettings.EnergyUnits);
				mainViewModel.Connect.Select(d).SetMode(App.SessionSettings.EZEnergyMode);

				if (d.Status == InitializationStatus.Initialized)
				{
					EnableSplashScreen(true);
                    // CoF mode needs extra setup before ConfigureDevice: the angle base for speed,
                    // both the speed and force units, and the tolerances. This happens only for
                    // initialized devices.
                    if (App.SessionSettings.EZEnergyMode == DeviceMode.CoF)
                    {
                        mainViewModel.Connect.Select(d).SetAngleforSpeed(App.SessionSettings.EzEnergyMmAngleBase);
                        mainViewModel.Connect.Select(d).SendMultiUnits(App.SessionSettings.EnergySpeedUnits, App.SessionSettings.EnergyForceUnits);
                        mainViewModel.Connect.Select(d).SendTolerances(false);

                    }
                    mainViewModel.Connect.Select(d).ConfigureDevice();
					await Task.Delay(1000);
					EnableSplashScreen(false);
				}
			}
			SetFocusedElementCB();
        }
		private async void ezenergyForceUnitsCombobox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
            //Set the speed units.
            var indx = ezenergyForceUnitsCombobox.SelectedIndex;
			// Indices 0 to 2 map to Newtons, lbs and kgs for the EZ-Energy force axis.
			switch (indx)
			{
				case 0:
					ezenergyForceTitle.Content = "Force(Newtons)";
					App.SessionSettings.EnergyForceUnits = UnitsOfMeasurement.Newton;
					break;
				case 1:
					ezenergyForceTitle.Content = "Force(lbs)";
					App.SessionSettings.EnergyForceUnits = UnitsOfMeasurement.LbForce;
					break;
				case 2:
					ezenergyForceTitle.Content = "Force(kgs)";
					App.SessionSettings.EnergyForceUnits = UnitsOfMeasurement.KgForce;
					break;
			}

			// When the selection is cleared, the title is rebuilt from the stored force unit. A
			// stored Mm value, which is not a force unit, is treated as Newtons and the combo is
			// moved back to index 0.
			if (ezenergyForceUnitsCombobox.SelectedIndex == -1)
			{
				switch (App.SessionSettings.EnergyForceUnits)
				{
					case UnitsOfMeasurement.Mm:
                        ezenergyForceUnitsCombobox.SelectedIndex = 0;
                        ezenergyForceTitle.Content = "Force(Newtons)";
						break;
                    case UnitsOfMeasurement.Newton:
						ezenergyForceTitle.Content = "Force(Newtons)";
						break;
					case UnitsOfMeasurement.LbForce:
						ezenergyForceTitle.Content = "Force(lbs)";
						break;
					case UnitsOfMeasurement.KgForce:
						ezenergyForceTitle.Content = "Force(kgs)";
						break;
				}
			}
			// EnergyUnits follows the force units only in Thickness mode, matching index 1 of the
			// energy mode combo.
			if (App.SessionSettings.EZEnergyMode == DeviceMode.Thickness)
			{
				App.SessionSettings.EnergyUnits = App.SessionSettings.EnergyForceUnits;
			}

			foreach (var d in mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZEnergy))
			{
				// Devices receive the force units whatever the current energy mode is. The mode
				// itself is not resent here.
				mainViewModel.Connect.Select(d).SetUnitsOfMeasurement(App.SessionSettings.EnergyForceUnits);

				if (d.Status == InitializationStatus.Initialized)
				{
					EnableSplashScreen(true);
					mainViewModel.Connect.Select(d).ConfigureDevice();
					await Task.Delay(1000);
					EnableSplashScreen(false);
				}
			}
			// The four EF point series show the value with the force unit abbreviation in their
			// crosshair.
			EFassumedclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);
			EFclosepointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);
			EFlowestclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);
			EFunclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits);


			foreach (var item in mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData)
			{
				// Force graph points are relabelled with the new unit. The energy and energy-force
				// charts are redrawn too, since they draw on the same settings.
				item.ForceUnit = App.SessionSettings.EnergyForceUnits;
			}
			UpdateCharts();
			ezEnergyForceChart.UpdateData();
			ezenergyEnergyChart.UpdateData();
			ezenergyEnergyForceChart.UpdateData();

			measurementGrid.RefreshData();
			SetFocusedElementCB();
		}
		private async void ezenergySpeedUnitsCombobox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			var indx = ezenergySpeedUnitsCombobox.SelectedIndex;
			// Indices 0 to 3 map to mm/s, m/s, ft/s and deg/s. Both the EZ-Energy speed title and
			// the energy speed title are set together.
			switch (indx)
			{
				case 0:
					ezenergySpeedTitle.Content = "Speed(mm/s)";
					energySpeedTitle.Content = "Speed(mm/s)";
					App.SessionSettings.EnergySpeedUnits = UnitsOfMeasurement.Mm;
					break;
				case 1:
					ezenergySpeedTitle.Content = "Speed(m/s)";
					energySpeedTitle.Content = "Speed(m/s)";
					App.SessionSettings.EnergySpeedUnits = UnitsOfMeasurement.M;
					break;
				case 2:
					ezenergySpeedTitle.Content = "Speed(ft/s)";
					energySpeedTitle.Content = "Speed(ft/s)";
					App.SessionSettings.EnergySpeedUnits = UnitsOfMeasurement.Feet;
					break;
                case 3:
                    ezenergySpeedTitle.Content = "Speed(deg/s)";
                    energySpeedTitle.Content = "Speed(deg/s)";
                    App.SessionSettings.EnergySpeedUnits = UnitsOfMeasurement.Deg;
                    break;
            }

			// When the selection is cleared, only ezenergySpeedTitle is restored from the stored
			// speed unit. energySpeedTitle keeps whatever text it had.
			if (ezenergySpeedUnitsCombobox.SelectedIndex == -1)
			{
				switch (App.SessionSettings.EnergySpeedUnits)
				{
					case UnitsOfMeasurement.Mm:
						ezenergySpeedTitle.Content = "Speed(mm/s)";
						break;
					case UnitsOfMeasurement.M:
						ezenergySpeedTitle.Content = "Speed(m/s)";
						break;
					case UnitsOfMeasurement.Feet:
						ezenergySpeedTitle.Content = "Speed(ft/s)";
						break;
					case UnitsOfMeasurement.Deg:
						ezenergySpeedTitle.Content = "Speed(deg/s)";
						break;
				}
			}
			// EnergyUnits follows the speed units only in Speed mode, matching index 2 of the
			// energy mode combo.
			if (App.SessionSettings.EZEnergyMode == DeviceMode.Speed)
			{
				App.SessionSettings.EnergyUnits = App.SessionSettings.EnergySpeedUnits;
			}


			foreach (var d in mainViewModel.Connect.Devices.Where(m => m.Type == DeviceType.EZEnergy))
			{
				// Every EZ-Energy device gets the speed units regardless of the current mode.
				// Initialized ones are reconfigured one at a time.
				mainViewModel.Connect.Select(d).SetUnitsOfMeasurement(App.SessionSettings.EnergySpeedUnits);

				if (d.Status == InitializationStatus.Initialized)
				{
					EnableSplashScreen(true);
					mainViewModel.Connect.Select(d).ConfigureDevice();
					await Task.Delay(1000);
					EnableSplashScreen(false);

				}
			}

			ESassumedclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);
			ESclosepointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);
			ESlowestclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);
			ESunclosedpointseries.CrosshairLabelPattern = "{S}: {V} " + Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits);

			foreach (var item in mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData)
            {
                // Each speed point gets the radius base along with the unit, so the values it
                // displays are derived from the current EzEnergyRaBase.
                item.Radius = App.SessionSettings.EzEnergyRaBase;
				item.Unit = App.SessionSettings.EnergySpeedUnits;
			}
			UpdateCharts();
			ezEnergySpeedChart.UpdateData();
			ezenergyEnergyChart.UpdateData();
			ezenergyEnergyForceChart.UpdateData();
			measurementGrid.RefreshData();
			SetFocusedElementCB();
		}
		private void CurrentEZEnergySpeedGraphData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Redraws the energy speed chart and updates graph visibility. Both axis ranges are
			// then reset to automatic so the view fits the changed data.
			ezEnergySpeedChart.UpdateData();
            HideorShowGraphFromMeasurements();
            ((Axis2D)((XYDiagram2D)ezEnergySpeedChart.Diagram).ActualAxisX).ActualVisualRange.SetAuto();
            ((Axis2D)((XYDiagram2D)ezEnergySpeedChart.Diagram).ActualAxisY).ActualVisualRange.SetAuto();
        }
		private void CurrentEZEnergyForceGraphData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Same steps as the speed handler above, for the energy force chart: redraw, update
			// visibility, then reset both axis ranges to automatic.
			ezEnergyForceChart.UpdateData();
            HideorShowGraphFromMeasurements();
            ((Axis2D)((XYDiagram2D)ezEnergyForceChart.Diagram).ActualAxisX).ActualVisualRange.SetAuto();
            ((Axis2D)((XYDiagram2D)ezEnergyForceChart.Diagram).ActualAxisY).ActualVisualRange.SetAuto();
        }
		private void CurrentEZSpeedGraphData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Besides redrawing, the EZ-Speed reference lines are recomputed before the axes are
			// reset to fit the new data.
			ezSpeedChart.UpdateData();
            UpdateSpeedChartLines();
			HideorShowGraphFromMeasurements();
            ((Axis2D)((XYDiagram2D)ezSpeedChart.Diagram).ActualAxisX).ActualVisualRange.SetAuto();
            ((Axis2D)((XYDiagram2D)ezSpeedChart.Diagram).ActualAxisY).ActualVisualRange.SetAuto();
        }
		private void CurrentEnergyGraphData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Energy reference lines are recomputed after the redraw, then visibility is updated
			// and both axes are reset to automatic.
			ezenergyEnergyChart.UpdateData();
            UpdateEnergyChartLines();
            HideorShowGraphFromMeasurements();
            ((Axis2D)((XYDiagram2D)ezenergyEnergyChart.Diagram).ActualAxisX).ActualVisualRange.SetAuto();
            ((Axis2D)((XYDiagram2D)ezenergyEnergyChart.Diagram).ActualAxisY).ActualVisualRange.SetAuto();
        }


		private async void measurementTableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
		{
			// The edited row is taken from the first selected row handle, so a row must be
			// selected. Its list index addresses FilteredMeasurements, not the full measurement
			// list.
			if (e.Column.FieldName == "ShowCurve")
			{
				int listIndex = measurementGrid.GetListIndexByRowHandle(measurementGrid.GetSelectedRowHandles()[0]);

				CompleteMeasurement cm = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[listIndex];

                // Series names are set from the chosen measurement before any curve is graphed.
                SetPressureSeriesNames(cm);
				// The grid is disabled and shows a loading panel while the curves are graphed, so
				// no other row can be toggled mid-load.
				measurementGrid.ShowLoadingPanel = true;
				measurementGrid.IsEnabled = false;
				// Clearing ShowCurve on every other filtered row leaves at most one measurement
				// with a curve shown.
				mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Where(m => m.Id != cm.Id).ForEach(m => m.ShowCurve = false);

				cm.ShowCurve = true;

                // Only when the box is being checked and the row has curve data is that
                // measurement graphed by Id.
                if((bool)e.Value == true && cm.HasCurveData)
                {
                    // ContinueWith without a scheduler may run on a thread-pool thread, so
                    // UpdateChartsOnceGraphed marshals UpdateCharts back to the UI thread.
                    await mainViewModel.CompleteMeasurementsViewModel.GraphCurvesAsync(cm.Id)
                                       .ContinueWith(UpdateChartsOnceGraphed);
                }
                else
                {
                    // Unchecking, or a row without curve data, passes Guid.Empty instead of a
                    // measurement Id.
                    await mainViewModel.CompleteMeasurementsViewModel.GraphCurvesAsync(Guid.Empty)
                                       .ContinueWith(UpdateChartsOnceGraphed);
                }

                measurementGrid.IsEnabled = true;
				measurementGrid.ShowLoadingPanel = false;
				// PostEditor commits the pending cell edit once graphing is done and the grid is
				// enabled again.
				measurementTableView.PostEditor();
				HideorShowGraphFromMeasurements();
            }
            // The row's IsSelected is inverted directly rather than taken from e.Value, so true
            // becomes false and false becomes true.
            if (e.Column.FieldName == "IsSelected")
            {
                int listIndex = measurementGrid.GetListIndexByRowHandle(measurementGrid.GetSelectedRowHandles()[0]);
                if(mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[listIndex].IsSelected == true)
                {
                    mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[listIndex].IsSelected = false;
                }
                else
                {
                    mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[listIndex].IsSelected = true;
                }
            }
        }
        #endregion     

        #region Event Handlers

        /// <summary>
        /// Resets the active vehicle and door labels to their unassigned text. The door image is
        /// looked up from the door text set just before it, so the order of these lines matters.
        /// </summary>
        public void UpdateStatus(object sender, EventArgs e)
        {
            ActiveDoorVehicle.Text = "Unassigned Vehicle";
            ActiveDoorLocation.Text = "Unassigned Door";
            ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);
        }

        /// <summary>
        /// Tells the user a VIN was entered twice and that the earlier vehicle stays selected.
        /// </summary>
        public void NotifyUserAddedVinTwice(object sender, EventArgs e)
        {
            DXMessageBox.Show("You added the same vin twice, previous vehicle selected");
        }

        /// <summary>
        /// Reports a finished download in the positive status colour.
        /// </summary>
        public void DownloadDataDoneStatus(object sender, EventArgs e)
        {
            SetStatusText(PositiveColor, "Data successfully downloaded");
        }

        /// <summary>
        /// Shows the saving message in the same positive status colour.
        /// </summary>
        public void UpdateDBSaveStatus(object sender, EventArgs e)
        {
            SetStatusText(PositiveColor, "Saving Database");
        }
        #endregion
    }
}
