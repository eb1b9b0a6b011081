/*
 * Runs the main window's ribbon and dock behaviour against the shared mainViewModel and
 * App.SessionSettings. It fills the settings panel from the saved settings, opens or closes dock
 * panels, and starts or ends sessions on connected devices. It also pushes the chosen door
 * location to initialized devices and downloads data before refreshing the charts and curve
 * columns. Long device work is wrapped in a splash screen or progress overlay. On closing, the
 * window saves its layouts and settings before it disconnects devices and saves the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Audit.ClientsideLibrary;
using Audit.ClientsideLibrary.Alerts;
using Audit.Data;
using Audit.Data.ViewModels;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using EZMetrology.DRM;
using EZMetrology;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using Image = System.Windows.Controls.Image;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using Audit;
 using System.Reflection;
namespace Audit
{
	public partial class MainWindow : DevExpress.Xpf.Ribbon.DXRibbonWindow
	{
		public void UpdateWindowTitle()
		{
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			Title = "Audit ";
			Title = Title + "v. " + version;
		}

		private void PopulateSettingsPanel()
		{
			// The SpeedUnits enum is cast straight to an index, so the combobox items must be in
			// the same order as the enum values.
			ezspeedUnitsCombobox.SelectedIndex = (int)App.SessionSettings.SpeedUnits;
			// The energy unit combos are first given the setting as SelectedItem; the switches
			// below then set the index for the units they list.
			ezenergySpeedUnitsCombobox.SelectedItem = App.SessionSettings.EnergySpeedUnits;
			ezenergyForceUnitsCombobox.SelectedItem = App.SessionSettings.EnergyForceUnits;
			// Modes not listed here leave the current selection unchanged.
			switch (App.SessionSettings.EZEnergyMode)
			{
				case DeviceMode.Displacement:
					ezenergyModeCombobox.SelectedIndex = 0;
					break;
				case DeviceMode.Thickness:
					ezenergyModeCombobox.SelectedIndex = 1;
					break;
				case DeviceMode.Speed:
					ezenergyModeCombobox.SelectedIndex = 2;
					break;
				case DeviceMode.Energy:
					ezenergyModeCombobox.SelectedIndex = 3;
					break;
				case DeviceMode.CoF:
					ezenergyModeCombobox.SelectedIndex = 4;
					break;
				default:
					break;
			}
			// Force units other than Newton, LbForce or KgForce keep whatever the SelectedItem
			// assignment above produced.
			switch (App.SessionSettings.EnergyForceUnits)
			{
				case UnitsOfMeasurement.Newton:
					ezenergyForceUnitsCombobox.SelectedIndex = 0;
					break;
				case UnitsOfMeasurement.LbForce:
					ezenergyForceUnitsCombobox.SelectedIndex = 1;
					break;
				case UnitsOfMeasurement.KgForce:
					ezenergyForceUnitsCombobox.SelectedIndex = 2;
					break;
			}
			switch (App.SessionSettings.EnergySpeedUnits)
			{
				case UnitsOfMeasurement.Mm:
					ezenergySpeedUnitsCombobox.SelectedIndex = 0;
					break;
				case UnitsOfMeasurement.M:
					ezenergySpeedUnitsCombobox.SelectedIndex = 1;
					break;
				case UnitsOfMeasurement.Feet:
					ezenergySpeedUnitsCombobox.SelectedIndex = 2;
					break;
				case UnitsOfMeasurement.Deg:
					ezenergySpeedUnitsCombobox.SelectedIndex = 3;
					break;
				default:
					break;
			}
			// The three base values are cast to decimal because the numeric editors hold decimal
			// values.
			ezenergyRadiusEditor.Value = (decimal)App.SessionSettings.EzEnergyRaBase;
			ezenergyMaxAngleEditor.Value = (decimal)App.SessionSettings.EzEnergyMaBase;
			ezEnergyMultimodeEditor.Value = (decimal)App.SessionSettings.EzEnergyMmAngleBase;
			// CoF mode always sets 4.
			if (App.SessionSettings.EZEnergyMode == DeviceMode.CoF)
			{
				ezenergyModeCombobox.SelectedIndex = 4;
			}
			// Pressure units not listed keep the current combobox selection.
			switch (App.SessionSettings.PressureUnits)
			{
				case UnitsOfMeasurement.Mbar:
					ezpressureUnitsCombobox.SelectedIndex = 0;
					break;
				case UnitsOfMeasurement.Pascal:
					ezpressureUnitsCombobox.SelectedIndex = 1;
					break;
				case UnitsOfMeasurement.Mmhg:
					ezpressureUnitsCombobox.SelectedIndex = 2;
					break;
				case UnitsOfMeasurement.MmH2O:
					ezpressureUnitsCombobox.SelectedIndex = 3;
					break;
				default:
					break;
			}
			hideSettingsCheckbox.IsChecked = App.SessionSettings.HideDeviceSettings;
		}

		private void SetToggleButtonsCheckState()
		{
		}

		/// <summary>
		/// Closing runs in a fixed order: the SetToClose flag and alert timer stop come first, then
		/// the window is disabled behind the progress overlay. Grid and dock layouts and the
		/// settings are saved before any device is disconnected. e.Cancel is never set, so the
		/// close always goes ahead.
		/// </summary>
		private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
		{
			SetToClose = true;

			alertTimer.Stop();

			progressControl.Visibility = Visibility.Visible;
			progressTextblock.Text = "Disconnecting... Please Wait";
			IsEnabled = false;
			var layoutSaver = new GridControlLayoutSavior();

			layoutSaver.SaveLayout(locationsGrid, locationGridLayoutPath);
			dockManager.SaveLayoutToXml(dockLayoutPath);
			layoutSaver.SaveLayout(measurementGrid, measurementGridLayoutPath);
			App.SessionSettings.SaveSettings();
			// ToList iterates a separate list, so the loop stays valid even if disconnecting
			// removes entries from DevicesConnected; each disconnect is passed false.
			mainViewModel.Connect.DevicesConnected.ToList<EZSimpleDevice>().ForEach((EZSimpleDevice d) => mainViewModel.Connect.Select(d).DisconnectFromDevice(false));
			AlertWindow.CloseAll();


			// The database is saved only when no save is already under way, so a running save is
			// not started again.
			if (!mainViewModel.SavingDatabase)
			{
				mainViewModel.SaveDatabase();
			}
		}

		/// <summary>
		/// A dock panel closed from its own header also resyncs the ribbon toggle buttons.
		/// </summary>
		private void dockManager_DockItemClosed(object sender, DevExpress.Xpf.Docking.Base.DockItemClosedEventArgs e)
		{
			UpdateToggleButtons();
		}

		/// <summary>
		/// Each toggle handler docks its panel if it is closed and closes it otherwise, then calls
		/// UpdateToggleButtons so the ribbon shows the new state.
		/// </summary>
		private void ToggleActiveVehicleDock_ButtonClick(object sender, RoutedEventArgs e)
		{
			if (ActiveVehicleDock.IsClosed)
			{
				dockManager.DockController.Dock(ActiveVehicleDock);
			}
			else
			{
				dockManager.DockController.Close(ActiveVehicleDock);
			}
			UpdateToggleButtons();
		}

		private void ToggleDevicesButton_ButtonClick(object sender, RoutedEventArgs e)
		{
			if (ezDevicesDock.IsClosed)
			{
				dockManager.DockController.Dock(ezDevicesDock);
			}
			else
			{
				dockManager.DockController.Close(ezDevicesDock);
			}
			UpdateToggleButtons();
		}

		private void ToggleVehiclesButton_ButtonClick(object sender, RoutedEventArgs e)
		{
			if (vehiclesDock.IsClosed)
			{
				dockManager.DockController.Dock(vehiclesDock);
			}
			else
			{
				dockManager.DockController.Close(vehiclesDock);
			}
			UpdateToggleButtons();
		}

		private void ToggleMeasurementsButton_ButtonClick(object sender, RoutedEventArgs e)
		{
			if (measurementsDock.IsClosed)
			{
				dockManager.DockController.Dock(measurementsDock);
			}
			else
			{
				dockManager.DockController.Close(measurementsDock);
			}
			UpdateToggleButtons();
		}

		private void ToggleGraphsButton_ButtonClick(object sender, RoutedEventArgs e)
		{
			if (graphDock.IsClosed)
			{
				dockManager.DockController.Dock(graphDock);
			}
			else
			{
				dockManager.DockController.Close(graphDock);
			}
			UpdateToggleButtons();
		}

		private void ToggleActiveVehiclesButton_ButtonClick(object sender, RoutedEventArgs e)
		{
			if (ActiveVehicleDock.IsClosed)
			{
				dockManager.DockController.Dock(ActiveVehicleDock);
			}
			else
			{
				dockManager.DockController.Close(ActiveVehicleDock);
			}
			UpdateToggleButtons();
		}

		private async void toggleSessionButton_ItemClick(object sender, ItemClickEventArgs e)
		{
			// The button stays disabled while the handler runs, and both branches re-enable it at
			// the end, so a second click cannot start a parallel toggle.
			toggleSessionButton.IsEnabled = false;
			if (mainViewModel.Connect.DevicesConnected.Count > 0)
			{
				EnableSplashScreen(true);
				// Dispatcher.Invoke<Task> runs ToggleSession on the UI thread and returns its
				// Task, which is then awaited; the checked state says whether a session is wanted.
				await System.Windows.Application.Current.Dispatcher.Invoke<Task>(() => mainViewModel.ToggleSession(toggleSessionButton.IsChecked.GetValueOrDefault(false)));
				// Content has not been updated yet, so it still shows the label from before the
				// click: "Start Session" means this click starts sessions.
				if (toggleSessionButton.Content.ToString() == "Start Session")
				{
					foreach (EZSimpleDevice d in mainViewModel.Connect.DevicesConnected)
					{
						// Devices are started one at a time, with a one-second pause before each,
						// so three devices take about three seconds.
						await Task.Delay(1000);
						d.SessionActive = true;
						Application.Current.Dispatcher.Invoke< Connect>((Func<Connect>)  (() => mainViewModel.Connect.Select(d).StartSession()));
					}
					// Editing measurements is turned off while a session runs and turned back on
					// when it ends.
					BtnEditSelectedMeasurements.IsEnabled = false;

				}
				else if (toggleSessionButton.Content.ToString() == "End Session")
				{
					// Only devices that are flagged active are ended, and each one's flag is
					// cleared before EndSession is called.
					using (IEnumerator<EZSimpleDevice> enumerator2 = mainViewModel.Connect.DevicesConnected.Where((EZSimpleDevice m) => m.SessionActive).GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							EZSimpleDevice d2 = enumerator2.Current;
							d2.SessionActive = false;
							Application.Current.Dispatcher.Invoke<Connect>((Func<Connect>)  (() => mainViewModel.Connect.Select(d2).EndSession()));
						}
					}
					BtnEditSelectedMeasurements.IsEnabled = true;
				}
				// The label now follows the checked state: checked gives "End Session", unchecked
				// gives "Start Session".
				toggleSessionButton.Content = (toggleSessionButton.IsChecked.GetValueOrDefault(false) ? "End Session" : "Start Session");
				await Task.Delay(500);
				EnableSplashScreen(false);
				// The download button is managed only when the license list includes
				// Download_Data; otherwise its state is left unchanged here.
				if (listLicTypes.Contains(AuditFeature.Download_Data))
				{
					// This scans Devices, not just DevicesConnected. Download is enabled if any
					// EZEnergy or EZPressure device has an active session.
					using (IEnumerator<EZSimpleDevice> enumerator = mainViewModel.Connect.Devices.Where((EZSimpleDevice m) => m.SessionActive).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							EZSimpleDevice d = enumerator.Current;
							if (d.Type == DeviceType.EZEnergy || d.Type == DeviceType.EZPressure)
							{
								Application.Current.Dispatcher.Invoke(() => downloadDataButton.IsEnabled = true);
							}
						}
					}
					// Download is disabled when no EZEnergy or EZPressure device has an active session, for
					// example after ending a session.
					if (!mainViewModel.Connect.Devices.Where((EZSimpleDevice m) => m.Type == DeviceType.EZEnergy || m.Type == DeviceType.EZPressure).Any((EZSimpleDevice m) => m.SessionActive))
					{
						Application.Current.Dispatcher.Invoke(() => downloadDataButton.IsEnabled = false);
					}
				}
			}
			else
			{
				// With no device connected, the button is reset to an unchecked "Start Session"
				// and a warning is shown instead.
				toggleSessionButton.Content = "Start Session";
				toggleSessionButton.IsChecked = false;
				SetStatusText(WarningColor, "One or more devices must be connected to do this");
			}
			toggleSessionButton.IsEnabled = true;
		}

		/// <summary>
		/// Runs only when a location is selected. Each graph gets the active-door filter only if
		/// its own setting is on; a setting that is off leaves that graph's filter as it is.
		/// </summary>
		private void ApplyActiveDoorGraphFilters()
		{
			if (mainViewModel.LocationViewModel.SelectedLocation != null)
			{
				if (App.SessionSettings.ShowActiveDoorOnlyInGraph)
				{
					FilterSpeedGraph(true);
				}
				if (App.SessionSettings.ShowActiveDoorOnlyInEnergyGraph)
				{
					FilterEnergyGraph(true);
				}
				if (App.SessionSettings.ShowActiveDoorOnlyInEnergyForceGraph)
				{
					FilterEnergyForceGraph(true);
				}
				if (App.SessionSettings.ShowActiveDoorOnlyInEnergySpeedGraph)
				{
					FilterEnergySpeedGraph(true);
				}
			}
		}

		/// <summary>
		/// The clicked item's content names the location to create or activate. Nothing else
		/// happens unless that returns Result.Ok.
		/// </summary>
		private async void doorButton_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (await mainViewModel.LocationViewModel.CreateOrActivateLocation(e.Item.Content.ToString(), "", "") == Result.Ok)
			{
				ApplyActiveDoorGraphFilters();
				// Every initialized device in Devices is updated, not only those in
				// DevicesConnected. Each one takes about four seconds because of the two 2000 ms
				// delays.
				foreach (EZSimpleDevice d in mainViewModel.Connect.Devices.Where((EZSimpleDevice m) => m.Status == InitializationStatus.Initialized))
				{
					// A door and a window on the same side map to the same DoorLocation. A
					// location name that matches none of the listed names leaves the enum's zero
					// value.
					DoorLocation door = default(DoorLocation);
					if (mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Left Front Door" || mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Left Front Window")
					{
						door = DoorLocation.LeftFront;
					}
					else if (mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Left Rear Door" || mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Left Rear Window")
					{
						door = DoorLocation.LeftRear;
					}
					else if (mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Right Front Door" || mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Right Front Window")
					{
						door = DoorLocation.RightFront;
					}
					else if (mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Right Rear Door" || mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Right Rear Window")
					{
						door = DoorLocation.RightRear;
					}
					else if (mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Trunk")
					{
						door = DoorLocation.Trunk;
					}
					else if (mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name == "Hood")
					{
						door = DoorLocation.Hood;
					}
					EnableSplashScreen(true);
					// The doors are displayed on the device first, and the door is activated after
					// the pause; the device's Location is then set to the active location.
					mainViewModel.Connect.Select(d).DisplayDoors(door);
					await Task.Delay(2000);
					mainViewModel.Connect.Select(d).ActivateDoor(door);
					d.Location = mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>();
					await Task.Delay(2000);
					EnableSplashScreen(false);
				}
				// The active-door panel shows the active location's vehicle name, its location
				// name and the image found for that name.
				ActiveDoorVehicle.Text = mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Vehicle.Name.ToString();
				ActiveDoorLocation.Text = mainViewModel.LocationViewModel.Locations.Where((Location m) => m.IsActive).FirstOrDefault<Location>().Name.ToString();
				ActiveDoorImage.Source = FindRightImage(ActiveDoorLocation.Text);
				// The handler for the current view mode is run again so the view covers the newly
				// active location; any other mode string changes nothing.
				if (locationViewMode == "none")
				{
					viewNoneButton_Click(sender, e);
				}
				else if (locationViewMode == "all")
				{
					viewAllButton_Click(sender, e);
				}
				else if (locationViewMode == "active")
				{
					viewActiveButton_Click(sender, e);
				}
				CheckActiveDoorLocation();
			}
		}

		/// <summary>
		/// Downloads data with the window disabled. It shows the progress overlay and adds a
		/// 25-unit bottom margin to the dock manager so the progress bar grid has room.
		/// </summary>
		private async Task DownloadData()
		{
			IsEnabled = false;
			Application.Current.Dispatcher.Invoke(delegate
			{
				progressControl.Visibility = Visibility.Visible;
				progressTextblock.Text = "Downloading... Please Wait";
			});
			await Task.Delay(500);
			dockManager.Margin = new Thickness(0.0, 0.0, 0.0, 25.0);
			progressBarGrid.Visibility = Visibility.Visible;
			// added for download progress visibility
			Console.WriteLine("download acquire id " + DateTime.Now);
			try
			{
				// A download failure is logged and not rethrown, so the progress bar and margin
				// below are still restored.
				await mainViewModel.DownloadData();
			}
			catch (Exception ex)
			{
				Data.Logger.Log("download error. main.cs line 443", LogType.Error, ex);
			}
			progressBarGrid.Visibility = Visibility.Collapsed;
			dockManager.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
			Console.WriteLine("About to enter UPDATECHARTS()");
			// With no measurement there is nothing to graph: the window is given back and the
			// progress overlay hidden.
			if (!mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Any())
			{
				IsEnabled = true;
				HideorShowGraphFromMeasurements();
				return;
			}
			// The pressure series names, the curve flag and the graphed Id all come from the last
			// complete measurement.
			SetPressureSeriesNames(mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last<CompleteMeasurement>());

			UpdateCharts();
		   
		   ZoomOutInGraphs();
			foreach (GridColumn column in measurementGrid.Columns)
			{
				// The HasCurveData and ShowCurve columns are only ever made visible here, and only
				// when autoupdate is on and the last measurement has curve data.
				if (autoupdate && (column.FieldName == "HasCurveData" || column.FieldName == "ShowCurve") && mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last<CompleteMeasurement>().HasCurveData)
				{
						column.Visible = true;
				}
			}
			abc = 0;
			IsEnabled = true;
			if (mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last<CompleteMeasurement>().HasCurveData)
			{
				mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last<CompleteMeasurement>().ShowCurve = true;
			}
			// ContinueWith runs UpdateChartsOnceGraphed once graphing finishes, whether it
			// succeeded or failed. The await waits for that continuation before the graph
			// visibility is updated.
			await mainViewModel.CompleteMeasurementsViewModel.GraphCurvesAsync(mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last<CompleteMeasurement>().Id).ContinueWith(UpdateChartsOnceGraphed);
			HideorShowGraphFromMeasurements();
		}
	}
}
