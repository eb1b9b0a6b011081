/*
 * Opens or creates the local audit database at startup and connects the location and measurement
 * view models to its sets. It downloads force, gyro, pressure and manual curves from connected
 * gauges into the newest complete measurement, deletes measurements and locations, and saves the
 * context. It also exports curves to CSV or Excel and links a barcode scanner. The download works
 * through shared state: DownloadData sends a command and then polls stopdownload and isdownloaded,
 * while the device listeners fill curvevalue and set those flags. DatabaseLock and SavingDatabase
 * keep one save at a time, and the constructor must build DataContext before either child view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EZMetrology.BarcodeInput.Scanner;
using System.Windows.Threading;
using System.IO;
using System.Linq.Expressions;
using DevExpress.Xpf.Ribbon;
using EZMetrology;
using OfficeOpenXml;
using OfficeOpenXml.Table.PivotTable;
using MoreLinq;
using System.Linq;
using System.ComponentModel;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using EZMetrology.Data;
using Audit.Converters;

namespace Audit.Data.ViewModels
{
    /// <summary>
    /// Central view model that owns the Entity Framework context, the device connection and the two
    /// child view models, and relays their events to the rest of the window.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Public Fields

        /// <summary>
        /// Static, so every instance shares it. SaveDatabase holds it for the whole save, and
        /// DownloadData takes it while it removes old curve rows from the context.
        /// </summary>
        public static readonly object DatabaseLock = new object();
        /// <summary>
        /// True while SaveDatabase is running. DownloadData, SaveDatabaseAsync and
        /// CompleteMeasurementsViewModel_PropertyChanged check it and skip starting a second save.
        /// It is read without taking the lock.
        /// </summary>
        public bool SavingDatabase;
        /// <summary>
        /// DownloadData sets this back to false when a download ends.
        /// </summary>
        public bool ManualMode = false;
        /// <summary>
        /// Built at the end of the constructor. Its Devices list is the source of gauges for
        /// downloads and for new measurements, and Select(device) sends each device command.
        /// </summary>
        public Connect Connect;
        public bool CancelImport;
        /// <summary>
        /// Set to true by OnDownloadDataEvent and cleared 1.5 s after DownloadData finishes saving
        /// and graphing.
        /// </summary>
        public bool DownloadIsReady = false;
        /// <summary>
        /// Set to true when the download button starts a download, and set back to false once the
        /// curves are graphed.
        /// </summary>
        public bool Downloading = false;
        /// <summary>
        /// Set to true by DataDownloadErrorListener when the user declines a retry. Each waiting
        /// loop in DownloadData then ends, and the whole download stops if no data came.
        /// </summary>
        private bool stopdownload = false;
        /// <summary>
        /// Set to true by DataDownloadListener_PropertyChanged once curvevalue holds new points.
        /// DownloadData clears it after it copies them, so the next wait needs fresh data.
        /// </summary>
        private bool isdownloaded = false;
        public bool downloadingdata = false;
        public bool datafinished = false;
        #endregion

        #region Properties

        /// <summary>
        /// The context over data.mdf. The constructor assigns it, and its sets are handed to both
        /// child view models, so they share one change tracker with SaveDatabase.
        /// </summary>
        public AuditDataContext DataContext { get; set; }

        public LocationViewModel LocationViewModel { get; private set; }

        public CompleteMeasurementsViewModel CompleteMeasurementsViewModel { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Opens data.mdf; when none exists, Entity Framework creates it. When the database is new
        /// and DBArchive holds files, the newest archive is converted and a restart is offered. Any
        /// failure is logged and shown, and the process exits with code 1.
        /// </summary>
        public MainViewModel()
        {
            // Any exception in this block, including one raised by the archive conversion, is
            // logged and shown, and the process then exits.
            try
            {
                // The file check must run before the context is built, because building the
                // context creates the file and it would then always look present.
                bool newDatabase = false;

                if (!System.IO.File.Exists(System.IO.Path.Combine(EZMetrology.Data.Settings.AppFullPath, "data.mdf")))
                {
                    newDatabase = true;
                }
                DataContext = new AuditDataContext(Path.Combine(EZMetrology.Data.Settings.AppFullPath, "data.mdf"));

                if (newDatabase)
                {
                    // The flag is only ever raised here, so a context that already set NewDatabase
                    // on its own keeps it.
                    DataContext.NewDatabase = true;
                }

                if (DataContext.NewDatabase)
                {
                    // The archive is used only if the folder exists and holds at least one file.
                    if (Directory.Exists(Path.Combine(EZMetrology.Data.Settings.AppFullPath, "DBArchive")) && Directory.GetFiles(Path.Combine(EZMetrology.Data.Settings.AppFullPath, "DBArchive")).Count() > 0)
                    {
                        DirectoryInfo d = new DirectoryInfo(Path.Combine(EZMetrology.Data.Settings.AppFullPath, "DBArchive"));
                        // Sorts ascending by creation time and takes the last file, so of two
                        // files created at 09:00 and 10:00 the 10:00 file is converted.
                        string destination = d.GetFiles().OrderBy(x => x.CreationTime).ToList().Last().FullName;
                        // An empty password leaves the Password part out of the connection string.
                        // The success flag that comes back is ignored.
                        OpenConnection(destination, "");
                        // On Yes, settings are saved and the application restarts and exits with
                        // code 1. On No, the constructor goes on with the new, empty database.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            if (DXMessageBox.Show(System.Windows.Application.Current.MainWindow, "Audit needs to restart in order to work correctly. Please restart \n\n" + "Restart now?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                            {
                                App.SessionSettings.SaveSettings();
                                System.Windows.Forms.Application.Restart();
                                Environment.Exit(1);
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Logging, the error box and the exit all run on the UI dispatcher, so the box
                // blocks until the user closes it and the process then ends.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Logger.Log("db create", LogType.Fatal, e);
                    DXMessageBox.Show(System.Windows.Application.Current.MainWindow, e.Message, "Failed to create database", MessageBoxButton.OK, MessageBoxImage.Error);
                    Environment.Exit(1);
                });
            }

            // Created after the database block, so the connection exists only when opening the
            // database did not end the process.
            Connect = new Connect(syncEnabled: false, supressListeners: false, scanSimulation: false, simulation: false, softwareVersion: 2, productChecker: App.MyProductChecker);

            // Receives the context's measurement and curve sets. The handlers attached below
            // forward its adds, save requests and download requests back to this class.
            CompleteMeasurementsViewModel = new CompleteMeasurementsViewModel(DataContext.CompleteMeasurements,
                DataContext.Measurements, DataContext.CurveData);

            // Only Add notifications are passed on to the child view model; see
            // CompleteMeasurements_CollectionChanged.
            CompleteMeasurementsViewModel.CompleteMeasurements.CollectionChanged +=
                CompleteMeasurements_CollectionChanged;

            CompleteMeasurementsViewModel.PropertyChanged +=
                CompleteMeasurementsViewModel_PropertyChanged;

            // DownloadData only raises the ready flag, while StopAndDownloadData runs the full
            // download.
            CompleteMeasurementsViewModel.DownloadData += OnDownloadDataEvent;
            CompleteMeasurementsViewModel.StopAndDownloadData += OnStopAndDownloadData;

            // Gets the location and vehicle sets. Its property changes drive filtering, vehicle
            // refresh and saves.
            LocationViewModel = new LocationViewModel(DataContext.Locations, DataContext.Vehicles);
            LocationViewModel.PropertyChanged += LocationViewModel_PropertyChanged;
            LocationViewModel.OnChangeViewedMeasurements += OnChangeViewedMeasurements;
            LocationViewModel.NotifyUserAddedVinTwice +=OnNotifyUserAddedVinTwice;
        }



        #endregion

        #region DataTransfer

        /// <summary>
        /// Loads SQL Server Compact 4.0 by its full assembly name and builds its connection type by
        /// reflection. It hands the connection and this view model to the DBConversion constructor
        /// and then closes the connection. It returns false if the assembly cannot be loaded, the
        /// instance is null or anything throws.
        /// </summary>
        private bool OpenConnection(string databaseFile, string password)
        {

            System.Data.Common.DbConnection connection = null;
            string connectionString = this.GetConnectionString(databaseFile, password);
            try
            {
                // Assembly.Load throws when the assembly is not installed, so a missing runtime
                // reaches the catch and returns false.
                Assembly dbAssembly = Assembly.Load("System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                if (dbAssembly != null)
                {
                    // The connection string is passed as the only constructor argument of the
                    // connection type.
                    connection = (System.Data.Common.DbConnection)dbAssembly.CreateInstance("System.Data.SqlServerCe.SqlCeConnection", false, BindingFlags.CreateInstance, null, new object[]
                    {
                        connectionString
                    }, null, null);
                    if (connection == null)
                        return false;
                    new DBConversion(connection, this);
                    // The connection is closed only after the DBConversion constructor has
                    // returned.
                    connection.Close();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds a SQL Server Compact connection string. For example, a writable file C:\a\x.sdf
        /// with no password gives Data Source="C:\a\x.sdf"; Max Database Size=4091. SQL Server
        /// Compact reads the size in megabytes.
        /// </summary>
        private string GetConnectionString(string databaseFile, string password)
        {
            string connectionString = "Data Source=\"" + databaseFile + "\"; Max Database Size=4091";
            // The password is quoted, and it is added only when it is neither null nor empty.
            if (!string.IsNullOrEmpty(password))
                connectionString = connectionString + "; Password=\"" + password + "\"";
            bool isReadOnly = false;
            try
            {
                FileInfo fileInfo = new FileInfo(databaseFile);
                // If the attributes cannot be read, isReadOnly stays false and the file is opened
                // read-write.
                isReadOnly = (fileInfo.Attributes & FileAttributes.ReadOnly) != 0;
            }
            catch
            {
            }
            // For a read-only file the engine opens it in read-only mode and is given the system
            // temp folder for its temporary files.
            if (isReadOnly)
                connectionString = connectionString + "; Mode=Read Only; Temp Path=\"" + Path.GetTempPath() + "\"";
            return connectionString;
        }
        /// <summary>
        /// Nothing is awaited, so this runs synchronously. It only marks that a download may start
        /// and does not begin one.
        /// </summary>
        public async void OnDownloadDataEvent(object sender, EventArgs e)
        {
            DownloadIsReady = true;
        }

        /// <summary>
        /// Marks the download as started by the button before running the shared download routine.
        /// </summary>
        public async Task OnDownloadBtnPressed()
        {
            Downloading = true;
            await DownloadData();
        }
        /// <summary>
        /// An async void handler, so whoever raises StopAndDownloadData returns before the download
        /// finishes.
        /// </summary>
        public async void OnStopAndDownloadData(object sender, EventArgs e)
        {
            await DownloadData();
        }
        /// <summary>
        /// Thread.Sleep blocks the calling thread for 3 seconds before the download starts, unlike
        /// the Task.Delay calls in DownloadData.
        /// </summary>
        public async Task FireDownloadData()
        {
            Thread.Sleep(3000);
            await DownloadData();
        }


        /// <summary>
        /// Takes the force and pressure gauges that are in a session or in manual setup and targets
        /// the newest complete measurement. It clears that measurement's old curves and then fills
        /// it either gauge by gauge or from the manual queue in CurrentDevicesToDownloadManual. It
        /// then saves, graphs the curves and resets the download flags.
        /// </summary>
        public async Task DownloadData()
        {
            Console.WriteLine("in downloaddata");
            // A gauge counts if it is in an active session or in ManualSetup mode. Other device
            // types are ignored.
            List<EZSimpleDevice> newDevice = Connect.Devices.Where(d=>( d.Type == DeviceType.EZEnergy || d.Type == DeviceType.EZPressure) && (d.SessionActive || d.Mode == DeviceMode.ManualSetup)).ToList();
            // The newest complete measurement receives the curves. If there is none, only the
            // warning is shown.
            CompleteMeasurement targetCm = CompleteMeasurementsViewModel.CompleteMeasurements.LastOrDefault();
            // An energy gauge yields two curves (force, then gyro) and a pressure gauge yields
            // one. With 2 energy and 1 pressure gauges, curveCount is 2*2+1 = 5.
            var curveCount = ((newDevice.Where(m => m.Type == DeviceType.EZEnergy).Count()) * 2) + (newDevice.Where(m => m.Type == DeviceType.EZPressure).Count());
            // The bar maximum is curveCount + 1, so 6 in the example above. It is therefore never
            // 0 and the percentage never divides by zero.
            SetupProgess(curveCount + 1);
            // With no force or pressure gauge, curveCount is 0 and only a warning is shown. Existing
            // curves stay untouched in that case.
            if (targetCm != null && curveCount != 0)
            {
                #region power down
                // Old curves are removed from the context under the shared lock and then from the
                // measurement itself, so a new download replaces the earlier curves instead of
                // adding to them.
                if (targetCm.CurveData != null && targetCm.CurveData.Any())
                {
                    lock (DatabaseLock)
                    {
                        DataContext.CurveData.RemoveRange(targetCm.CurveData);
                    }
                    targetCm.CurveData.Clear();
                }
                // Hides every filtered measurement's curve while new data comes in. GraphCurves
                // redraws afterwards.
                CompleteMeasurementsViewModel.FilteredMeasurements.ForEach(cm => cm.ShowCurve = false);

                try
                {
                    // The curve collection needs to exist here, because every received batch is
                    // appended to it.
                    if (targetCm.CurveData == null)
                    {
                        targetCm.CurveData = new ObservableCollection<CurveData>();
                    }
                    //go through measurement data and call download data
                    if (CurrentDevicesToDownloadManual.Count == 0)
                    {
                        // Gauges are handled one after another. Each command waits for its data
                        // before the next is sent.
                        foreach (var device in newDevice.Where(d => d.Type == DeviceType.EZEnergy || d.Type == DeviceType.EZPressure))
                        {
                            {


                                if (device.Type == DeviceType.EZEnergy)
                                {
                                    // Last throws on a gauge with no session measurements, and the
                                    // catch below turns that into the "Not all devices" error. A
                                    // gauge whose last value is zero or below is skipped.
                                    if (device.CurSessionMeasurements.Last().ActualValue > 0)
                                    {
                                        // Cleared before the command, so a stop left over from an
                                        // earlier wait cannot end this one.
                                        stopdownload = false;
                                        Connect.Select(device).DownloadForceData();

                                        // Polls once a second until data arrives, the user stops
                                        // the download, or the gauge leaves the Initialized state.
                                        while (!isdownloaded && !stopdownload && device.Status == InitializationStatus.Initialized)
                                        {
                                            await Task.Delay(1000);
                                        }

                                        // A stop without data ends the download of every gauge.
                                        // The curves collected so far are then saved and graphed,
                                        // and Downloading, ManualMode and DownloadIsReady reset.
                                        if (stopdownload && !isdownloaded)
                                        {
                                            DXMessageBox.Show("Data download stopped");
                                            break;
                                        }
                                        // Each received curve moves the bar one step.
                                        UpdateProgess(true, "Downloading...");
                                        // Appends the points the listener delivered in curvevalue.
                                        targetCm.CurveData.AddRange(curvevalue);
                                        // Cleared here so the gyro wait that follows waits for its
                                        // own data and does not reuse the force result.
                                        isdownloaded = false;
                                        await Task.Delay(3000);
                                        // Emptied before the next command, so stale points are
                                        // never appended twice.
                                        curvevalue.Clear();
                                        stopdownload = false;
                                        // The second curve of an energy gauge uses the same send,
                                        // wait and append steps as the force curve.
                                        Connect.Select(device).DownloadGyroData();

                                        while (!isdownloaded && !stopdownload && device.Status == InitializationStatus.Initialized)
                                        {
                                            await Task.Delay(1000);
                                        }

                                        if (stopdownload && !isdownloaded)
                                        {
                                            DXMessageBox.Show("Data download stopped");
                                            break;
                                        }
                                        UpdateProgess(true, "Downloading...");
                                        targetCm.CurveData.AddRange(curvevalue);
                                        isdownloaded = false;
                                        await Task.Delay(3000);
                                        curvevalue.Clear();
                                    }
                                }
                                // A pressure gauge gives one curve through the same send, wait and
                                // append steps.
                                if (device.Type == DeviceType.EZPressure)
                                {
                                    if (device.CurSessionMeasurements.Last().ActualValue > 0)
                                    {
                                        stopdownload = false;
                                        Connect.Select(device).DownloadPressureData();

                                        while (!isdownloaded && !stopdownload && device.Status == InitializationStatus.Initialized)
                                        {
                                            await Task.Delay(1000);
                                        }

                                        if (stopdownload && !isdownloaded)
                                        {
                                            DXMessageBox.Show("Data download stopped");
                                            break;
                                        }
                                        UpdateProgess(true, "Downloading...");
                                        targetCm.CurveData.AddRange(curvevalue);
                                        isdownloaded = false;
                                        await Task.Delay(3000);
                                        curvevalue.Clear();

                                    }
                                }
                            }
                        }
                        GC.Collect();
                    }
                    else
                    {
                        // Manual path: each queued device is asked for its stored data in turn,
                        // whatever its session state.
                        foreach (var device in CurrentDevicesToDownloadManual)
                        {
                            device.IsActive = true;
                            stopdownload = false;
                            // Both flags are cleared before each command so that every device
                            // waits for its own result.
                            isdownloaded = false;
                            // Marks on the child view model that a manual download is running. It
                            // is cleared after the queue ends.
                            CompleteMeasurementsViewModel.downloadingdataalready = true;
                            Connect.Select(device).DownloadManualData();
                            await Task.Delay(2000);
                            // Only data or a stop ends this wait, because device status is not
                            // checked here. The poll interval grows with the queue: 3 queued
                            // devices give 6000 ms.
                            while (!isdownloaded && !stopdownload)
                            {
                                await Task.Delay(2000 * CurrentDevicesToDownloadManual.Count());
                            }
                            if (stopdownload && !isdownloaded)
                            {
                                DXMessageBox.Show("Data download stopped");
                                break;
                            }
                            else
                            {
                                // Moves the bar one step and appends this device's points before
                                // the next device is asked.
                                UpdateProgess(true, "Downloading...");
                                targetCm.CurveData.AddRange(curvevalue);
                                isdownloaded = false;
                                curvevalue.Clear();
                                await Task.Delay(3000);
                            }
                        }
                        // Both flags are reset once every queued device has finished or a stop
                        // ended the queue.
                        CompleteMeasurementsViewModel.DownloadLastData = false;
                        CompleteMeasurementsViewModel.downloadingdataalready = false;
                    }
                }
                #endregion
                catch (Exception)
                {
                    // Any exception in either path, such as Last on a gauge with no measurements,
                    // ends the loops and shows one error. The curves gathered so far are still
                    // kept.
                    Application.Current.Dispatcher.Invoke(delegate { DXMessageBox.Show("Not all devices were able to complete downloading.", "Download Error", MessageBoxButton.OK, MessageBoxImage.Error); });
                }

                // Only a download that delivered points raises UpdateDownloadStatus, sets
                // HasCurveData and saves. A save that is already running is not repeated.
                if (targetCm.CurveData.Count > 0)
                {

                    this.OnUpdateDownloadStatus(this, new EventArgs());
                    targetCm.HasCurveData = true;
                    if (!SavingDatabase)
                    {
                        await SaveDatabaseAsync();
                    }

                }
                // Runs even with no points, so the measurement's graph is redrawn either way.
                CompleteMeasurementsViewModel.GraphCurves(targetCm.Id);
                Downloading = false;
                // Passing false changes only the text. With 5 of 6 steps done it reads
                // Saving...83%.
                UpdateProgess(false, "Saving...");
                ManualMode = false;
                // Leaves DownloadIsReady set for 1.5 s after the graph is drawn before clearing
                // it.
                await Task.Delay(1500);
                DownloadIsReady = false;
            }
            else
            {
                Application.Current.Dispatcher.Invoke(delegate { DXMessageBox.Show(System.Windows.Application.Current.MainWindow, "There aren't any curves to download.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning); });
            }


        }
        /// <summary>
        /// Stores the delivered collection before raising isdownloaded, so a waiting loop that sees
        /// the flag also finds the data.
        /// </summary>
        public  void DataDownloadListener_PropertyChanged(object sender, DownloadDataEventArgs e)
        {
            curvevalue = e.Data;
            isdownloaded = true;

        }
        /// <summary>
        /// On Yes it requests device info and sends again the command named by MessageType. The
        /// waiting loop keeps running because no flag changes. An unknown MessageType only requests
        /// device info. On No it requests device info and raises stopdownload.
        /// </summary>
        public void DataDownloadErrorListener(object sender, DownloadDataErrorEventArgs e)
        {
            switch (DXMessageBox.Show("Data download error. Retry?", "Download Data Failed", MessageBoxButton.YesNo))
            {
                case MessageBoxResult.Yes:
                    Connect.Select(e.Device).DeviceInfo();
                    if (e.MessageType == "ReadForceData")
                    {
                        Connect.Select(e.Device).DownloadForceData();
                    }
                    else if (e.MessageType == "ReadGyroData")
                    {
                        Connect.Select(e.Device).DownloadGyroData();
                    }
                    else if (e.MessageType == "ReadPressureData")
                    {
                        Connect.Select(e.Device).DownloadPressureData();
                    }
                    else if (e.MessageType == "ReadManualData")
                    {
                        Connect.Select(e.Device).DownloadManualData();
                    }
                    break;
                case MessageBoxResult.No:
                    Connect.Select(e.Device).DeviceInfo();
                    // Makes the waiting loop in DownloadData show "Data download stopped" and
                    // end the download.
                    stopdownload = true;
                    break;
            }
        }

        public void Connect_DownloadDataReady(object sender, DownloadDataReadyArgs e)
        {
        }


        /// <summary>
        /// Finds the progress bar and its label by name in the main window on the UI thread. If
        /// either is missing, nothing changes. The label starts at Preparing... 0%.
        /// </summary>
        private void SetupProgess(int max)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                ProgressBar progressBar = (ProgressBar)Application.Current.MainWindow.FindName("downloadProgressBar");
                TextBlock progressTextBlock = (TextBlock)Application.Current.MainWindow.FindName("progressBarTextBlock");

                if (progressBar != null && progressTextBlock != null)
                {
                    progressBar.Maximum = max;
                    progressBar.Value = 0;
                    progressTextBlock.Text = "Preparing... " + (int)((progressBar.Value / progressBar.Maximum) * 100) + "%";
                }
            });
        }

        /// <summary>
        /// With increment the bar moves one step. The percentage is truncated by the int cast, so
        /// value 4 of 6 gives 66.67, shown as Downloading...66% with no space before the number.
        /// </summary>
        private void UpdateProgess(bool increment, string text)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                ProgressBar progressBar = (ProgressBar)Application.Current.MainWindow.FindName("downloadProgressBar");
                TextBlock progressTextBlock = (TextBlock)Application.Current.MainWindow.FindName("progressBarTextBlock");
                if (progressBar != null && progressTextBlock != null)
                {
                    if (increment)
                    {
                        progressBar.Value++;
                    }

                    progressTextBlock.Text = text + (int)((progressBar.Value / progressBar.Maximum) * 100) + "%";
                }

            });
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Filters again for whichever location is selected when LocationViewModel asks.
        /// </summary>
        private async void OnChangeViewedMeasurements(object sender, EventArgs eventArgs)
        {
            await CompleteMeasurementsViewModel.FilterMeasurementsByLocation(LocationViewModel.SelectedLocation);
        }

        /// <summary>
        /// A new selection clears the filtered list and all three graph sets on the UI thread. It
        /// then marks the location as viewed and filters for it. A null selection changes nothing.
        /// </summary>
        private async void LocationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedLocation")
            {
                if (LocationViewModel.SelectedLocation != null)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        this.CompleteMeasurementsViewModel.FilteredMeasurements.Clear();
                        this.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.Clear();
                        this.CompleteMeasurementsViewModel.CurrentEnergyGraphData.Clear();
                        this.CompleteMeasurementsViewModel.CurrentAngleGraphData.Clear();

                    });
                    LocationViewModel.ViewNoLocations(true);
                    LocationViewModel.SelectedLocation.IsViewed = true;
                    await CompleteMeasurementsViewModel.FilterMeasurementsByLocation(LocationViewModel.SelectedLocation);
                }
            }
            else if (e.PropertyName == "VehicleInformation")
            {
                // A vehicle change refreshes the vehicle info on every complete measurement, not
                // only the filtered ones.
                foreach (var measure in CompleteMeasurementsViewModel.CompleteMeasurements)
                {
                    measure.UpdateVehicleInfo();
                }
            }
            else if (e.PropertyName == "UpdateDatabase")
            {
                // Saves on the UI thread without the SavingDatabase check that
                // CompleteMeasurementsViewModel_PropertyChanged makes.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    SaveDatabase();
                });
            }
        }

        /// <summary>
        /// Maps the unit to the combo index: meters per second 0, feet per second 1, miles per hour
        /// 2. Kiloknots per hour, inches per second and Unknown leave index 0. Any other value
        /// throws before the window is touched.
        /// </summary>
        public static void SetMainWindowDefaultEZSpeedUnit(EZUnits defaultUnits)
        {
            int selectIndex = 0;
            switch (defaultUnits)
            {
                case EZUnits.MetersPerSecond:
                    selectIndex = 0;
                    break;
                case EZUnits.FeetPerSecond:
                    selectIndex = 1;
                    break;
                case EZUnits.MilesPerHour:
                    selectIndex = 2;
                    break;
                case EZUnits.KiloknotsPerHour:
                case EZUnits.InchesPerSecond:
                case EZUnits.Unknown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(defaultUnits), defaultUnits, null);
            }
            Application.Current.Dispatcher.Invoke(delegate
            {
                var mainWindow = Application.Current.MainWindow;
                // The combo box is looked up by name in the main window each time this runs.
                var comboBox = (ComboBoxEdit)mainWindow.FindName("ezspeedUnitsCombobox");
                comboBox.SelectedIndex = selectIndex;
            });
        }

        public async Task ToggleSession(bool enabled)
        {
        }

        /// <summary>
        /// Returns whatever LocationViewModel.CheckForAnyVehicle reports.
        /// </summary>
        public bool CheckAvailableVehicles()
        {
            if (LocationViewModel.CheckForAnyVehicle())
            {
                return true;
            }
            return false;
        }

        private void LiveForceDataRecieved(object sender, EventArgs eventArgs)
        {

        }

        #endregion

        #region EZMetrology event map method stubs

        public void ErrorListener(object sender, EZMetrology.EZAnything.ErrorEventArgs e)
        {
        }


        /// <summary>
        /// Saves when the child view model raises UpdateDatabase, unless a save is already running.
        /// </summary>
        public void CompleteMeasurementsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdateDatabase")
            {
                if (!SavingDatabase)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        SaveDatabase();
                    });
                }
            }
        }

        public void EnergySpeedGraphData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        public void EnergyForceGraphData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        private void EZDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only additions are forwarded, so removals, moves and resets of the collection do nothing
        /// here.
        /// </summary>
        private void CompleteMeasurements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                CompleteMeasurementsViewModel.AddMeasurementIfViewed(e);
            }

        }

        /// <summary>
        /// Devices queued for a manual download. When it holds any device, DownloadData takes the
        /// manual path and ignores the session gauges.
        /// </summary>
        public List<EZSimpleDevice> CurrentDevicesToDownloadManual = new List<EZSimpleDevice>();
        /// <summary>
        /// Holds the latest points from a device. DataDownloadListener_PropertyChanged replaces it
        /// with each event's data, and DownloadData empties it after copying.
        /// </summary>
        private ObservableCollection<CurveData> curvevalue = new ObservableCollection<CurveData>();

        /// <summary>
        /// Generate CompleteMeasurements from the DeviceMeasurements added in EZDevice 
        /// Note: does not take into consideration the unit at the time of adding the measurement
        /// </summary>
        /// <param name="sender"></param> Device that was added to
        /// <param name="e"></param> DeviceMeasurements that were added
        public void DeviceMeasurements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // All work runs under the child view model's MeasurementLocker. The SaveDatabase call
            // below then also takes DatabaseLock, so these locks are taken in that order.
            lock (CompleteMeasurementsViewModel.MeasurementLocker)
            {
                // Set to true on every notification. It is not reset in this method.
                CompleteMeasurementsViewModel.MeasurementInProgress = true;

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // All is true on an empty list, so when there are no locations at all the new
                    // measurements also go to the unassigned location.
                    if (LocationViewModel.Locations.All(m => m.IsActive == false))
                    {
                        // A placeholder that both branches below replace.
                        var newLocation = new Location();
                        // An unassigned location that already exists is reused, so repeated
                        // unassigned measurements share one location.
                        if (LocationViewModel.Locations.Any(m => m.Name == "Unassigned Location"))
                        {
                            newLocation = LocationViewModel.Locations.First(m => m.Name == "Unassigned Location");
                        }
                        else
                        {
                            // The placeholder vehicle has empty strings for its other two values.
                            var newVehicle = new Vehicle("Unassigned Vehicle", "", "");
                            var newExpVehicle = new ExpVehicle(newVehicle);
                            // Mirrored as CreateVehicle does, so CreateLocation gives the new
                            // ExpLocation this vehicle and DeleteLocation finds both.
                            LocationViewModel.ExpVehicles.Add(newExpVehicle);
                            // The location is created with the vehicle name and the location name.
                            // First then throws if CreateLocation did not add a location with that
                            // name.
                            LocationViewModel.CreateLocation("Unassigned Vehicle", "Unassigned Location");
                            newLocation = LocationViewModel.Locations.First(m => m.Name == "Unassigned Location");
                            // The vehicle is attached only if the new location has none yet.
                            if (newLocation.Vehicle == null)
                            {
                                newLocation.Vehicle = newVehicle;
                            }
                            // The new vehicle and location are saved before any measurement is
                            // attached to them.
                            SaveDatabase();

                        }
                        // Marking it active sends later additions to the else branch, where the
                        // location is reused as long as it stays active.
                        newLocation.IsViewed = true;
                        newLocation.IsActive = true;
                        OnUpdateStatus(this, new EventArgs());

                        EZSimpleDevice measDevice = null;
                        // Every new measurement gets the location, and measDevice ends up as the
                        // device of the last added measurement.
                        foreach (Measurement meas in e.NewItems.Cast<Measurement>())
                        {
                            measDevice = meas.Device;
                            meas.Location = newLocation;
                        }

                        // Only that device is marked as in a session. The others keep their state.
                        foreach (EZSimpleDevice dev in Connect.Devices)
                        {
                            if (dev == measDevice)
                            {
                                dev.SessionActive = true;
                            }
                        }

                        // With no session device in ManualSetup, every session device is passed.
                        // Otherwise the stored CurrentlyConnectedDevices list is used, filled once
                        // from the session devices when it is empty.
                        if (!Connect.Devices.Any(x => x.SessionActive && x.Mode == DeviceMode.ManualSetup))
                        {
                            CompleteMeasurementsViewModel.MeasurementAddedFromDevice(
                            sender, e, Connect.Devices.Where(m => m.SessionActive));
                        }
                        else
                        {

                            if (CompleteMeasurementsViewModel.CurrentlyConnectedDevices.Count == 0)
                            {
                                CompleteMeasurementsViewModel.CurrentlyConnectedDevices.AddRange
                                    (Connect.Devices.Where(m => m.SessionActive).ToList());
                            }

                            CompleteMeasurementsViewModel.MeasurementAddedFromDevice(
                            sender, e, CompleteMeasurementsViewModel.CurrentlyConnectedDevices);
                        }
                    }
                    else
                    {
                        // Never null here, because this branch runs only when some location is
                        // active. The first active location is taken.
                        var newLocation = LocationViewModel.Locations.Where(m => m.IsActive == true).FirstOrDefault();
                        // New measurements are given a location here only when the active one is
                        // the unassigned location. Otherwise their location is left as it is.
                        if (newLocation.Name == "Unassigned Location")
                        {
                            foreach (Measurement meas in e.NewItems.Cast<Measurement>())
                            {
                                meas.Location = newLocation;
                            }
                            OnUpdateStatus(this, new EventArgs());
                        }


                        // Same device choice as in the branch above.
                        if (!Connect.Devices.Any(x => x.SessionActive && x.Mode == DeviceMode.ManualSetup))
                        {
                            CompleteMeasurementsViewModel.MeasurementAddedFromDevice(
                            sender, e, Connect.Devices.Where(m => m.SessionActive));
                        }
                        else
                        {

                            if (CompleteMeasurementsViewModel.CurrentlyConnectedDevices.Count == 0)
                            {
                                CompleteMeasurementsViewModel.CurrentlyConnectedDevices.AddRange
                                    (Connect.Devices.Where(m => m.SessionActive).ToList());
                            }

                            CompleteMeasurementsViewModel.MeasurementAddedFromDevice(
                            sender, e, CompleteMeasurementsViewModel.CurrentlyConnectedDevices);
                        }
                    }
                }
            }
        }

        public void ErrorEventArgs(object sender, EZMetrology.EZAnything.ErrorEventArgs e)
        {
        }

        public void CurrentlySendingAndReceivingListener(object sender, CurrentlySendingAndReceivingChangedArgs e)
        {
        }

        /// <summary>
        /// Copies the archived data.mdf over a fixed path under the public documents folder and
        /// overwrites any file there. It returns true even when no archive exists, and false only
        /// when the copy throws.
        /// </summary>
        public bool RestoreBackUpDatabase()
        {
            string srcPath = Path.Combine(EZMetrology.Data.Settings.AppFullPath, "DBArchive\\data.mdf");
            string dataFilePath = "C:\\Users\\Public\\Documents\\EZMetrology\\Audit\\data.mdf";
            try
            {
                if (File.Exists(srcPath))
                    File.Copy(srcPath, dataFilePath, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Collects the measurement's curves and typed measurements on a worker thread. The Where
        /// queries are lazy, so they run when RemoveRange enumerates them on the UI thread. Speed
        /// measurements are removed from both the speed and the energy-speed graph sets. It does
        /// not save, unlike DeleteMeasurement.
        /// </summary>
        public Task DeleteMeasurementByMes(CompleteMeasurement cm)
        {
            return Task.Run(delegate
            {
                var deletedCurveData = DataContext.CurveData.Where(m => m.CompleteMeasurementId == cm.Id);
                var deletedSpeeds =
                    cm.Measurements.Where(
                        m => m.Type == MeasurementType.Speed);
                var deletedEnergy =
                    cm.Measurements.Where(
                    m => m.Type == MeasurementType.Energy);
                var deletedEnergySpeeds =
                                cm.Measurements.Where(
                                m => m.Type == MeasurementType.EnergySpeed);
                var deletedEnergyForce =
                                cm.Measurements.Where(
                                m => m.Type == MeasurementType.Force);

                Application.Current.Dispatcher.Invoke(delegate
                {
                    DataContext.CurveData.RemoveRange(deletedCurveData);
                    CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.RemoveRange(deletedSpeeds);
                    CompleteMeasurementsViewModel.CurrentEnergyGraphData.RemoveRange(deletedEnergy);
                    CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.RemoveRange(deletedEnergySpeeds);
                    CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.RemoveRange(deletedSpeeds);
                    CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.RemoveRange(deletedEnergyForce);
                    DataContext.Measurements.RemoveRange(cm.Measurements);
                    CompleteMeasurementsViewModel.FilteredMeasurements.Remove(cm);
                    // Removing an entity from DbSet.Local marks it Deleted in Entity Framework, so
                    // the next SaveChanges deletes its row.
                    DataContext.CompleteMeasurements.Local.Remove(cm);
                });
            });
        }

        /// <summary>
        /// Does the same removals as DeleteMeasurementByMes for the entry at the given index of
        /// FilteredMeasurements, then saves. The index must be valid for that list when the worker
        /// runs.
        /// </summary>
        public Task DeleteMeasurement(int index)
        {
            return Task.Run(delegate
            {
                var cm = CompleteMeasurementsViewModel.FilteredMeasurements[index];
                var deletedCurveData = DataContext.CurveData.Where(m => m.CompleteMeasurementId == cm.Id);
                var deletedSpeeds =
                    cm.Measurements.Where(
                        m => m.Type == MeasurementType.Speed);
                var deletedEnergy =
                    cm.Measurements.Where(
                    m => m.Type == MeasurementType.Energy);
                var deletedEnergySpeeds =
                                cm.Measurements.Where(
                                m => m.Type == MeasurementType.EnergySpeed);
                var deletedEnergyForce =
                                cm.Measurements.Where(
                                m => m.Type == MeasurementType.Force);

                Application.Current.Dispatcher.Invoke(delegate
                {
                    DataContext.CurveData.RemoveRange(deletedCurveData);
                    CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.RemoveRange(deletedSpeeds);
                    CompleteMeasurementsViewModel.CurrentEnergyGraphData.RemoveRange(deletedEnergy);
                    CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.RemoveRange(deletedEnergySpeeds);
                    CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData.RemoveRange(deletedSpeeds);
                    CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData.RemoveRange(deletedEnergyForce);
                    DataContext.Measurements.RemoveRange(cm.Measurements);
                    CompleteMeasurementsViewModel.FilteredMeasurements.Remove(cm);
                    DataContext.CompleteMeasurements.Local.Remove(cm);
                });

                // The save is a separate dispatcher call, so it runs after all the removals above.
                Application.Current.Dispatcher.Invoke(delegate { SaveDatabase(); });
            });
        }

        /// <summary>
        /// Removes a location along with its complete measurements, curves and graph points, plus
        /// any vehicles left unused, and then saves. The index is used on both
        /// DataContext.Locations.Local and LocationViewModel.ExpLocations, so both lists must hold
        /// the same location at that index.
        /// </summary>
        public Task DeleteLocation(int index)
        {
            return Task.Run(delegate
            {
                var location = DataContext.Locations.Local[index];
                var locationExp = LocationViewModel.ExpLocations[index];
                List<CompleteMeasurement> finalCmList = new List<CompleteMeasurement>();
                List<CurveData> cd = new List<CurveData>();
                // Lazy queries. They run only when RemoveRange enumerates them on the UI thread.
                var deletedSpeeds =
                        CompleteMeasurementsViewModel.Measurements.Where(
                        m => m.Location.Id == location.Id && m.Type == MeasurementType.Speed);
                var deletedEnergys =
                        CompleteMeasurementsViewModel.Measurements.Where(
                        m => m.Location.Id == location.Id && m.Type == MeasurementType.Energy);
                // Any exception while collecting ends the whole delete before anything is removed
                // or saved.
                try
                {
                    foreach (var cm in DataContext.CompleteMeasurements)
                    {
                        if (cm.GetLocation().Id == location.Id)
                        {
                            // The curve rows of each matching complete measurement are collected
                            // so they are deleted with it.
                            cd.AddRange(DataContext.CurveData.Where(d => d.CompleteMeasurementId == cm.Id));
                            finalCmList.Add(cm);
                        }
                    }
                }
                catch
                {
                    return;
                }

                Application.Current.Dispatcher.Invoke(delegate
                {
                    DataContext.CurveData.RemoveRange(cd);

                    DataContext.CompleteMeasurements.RemoveRange(finalCmList);

                    // The deleted location is still in Locations.Local at this point, so its own
                    // vehicle survives this pass and is handled further down.
                    foreach (Vehicle v in DataContext.Vehicles.ToList())
                    {
                        if (!DataContext.Locations.Local.Any(l => l.Vehicle == v))
                        {
                            DataContext.Vehicles.Remove(v);
                        }
                    }
                    // Display vehicles are matched to display locations by name and Vin, not by
                    // reference.
                    foreach (ExpVehicle v in LocationViewModel.ExpVehicles.ToList())
                    {
                        if (!LocationViewModel.ExpLocations.Any(l => l.Vehicle.Name == v.Name && l.Vehicle.Vin == v.Vin))
                        {
                            LocationViewModel.ExpVehicles.Remove(v);
                        }
                    }

                    CompleteMeasurementsViewModel.CurrentEZSpeedGraphData.RemoveRange(deletedSpeeds);
                    CompleteMeasurementsViewModel.CurrentEnergyGraphData.RemoveRange(deletedEnergys);

                    // Every entry is removed from FilteredMeasurements, not only this location's.
                    foreach (var cm in CompleteMeasurementsViewModel.FilteredMeasurements.ToList())
                    {
                        if (CompleteMeasurementsViewModel.FilteredMeasurements.Contains(cm))
                            CompleteMeasurementsViewModel.FilteredMeasurements.Remove(cm);
                    }
                    Vehicle locationVehicle = location.Vehicle;
                    // First requires a display vehicle with the same name and Vin. Without one it
                    // throws inside the dispatcher call, and the task ends faulted.
                    var locationExpVehicle = LocationViewModel.ExpVehicles.First(t => t.Name == locationVehicle.Name && t.Vin == locationVehicle.Vin);
                    LocationViewModel.Locations.Remove(location);
                    LocationViewModel.ExpLocations.Remove(locationExp);
                    // The vehicle and its display copy are removed only when no remaining location
                    // uses it.
                    if (!LocationViewModel.Locations.Any(l => l.Vehicle == locationVehicle))
                    {
                        LocationViewModel.Vehicles.Remove(locationVehicle);
                        LocationViewModel.ExpVehicles.Remove(locationExpVehicle);
                    }
                });

                // After the location is gone, complete measurements with no measurements and
                // measurements left without a location are also removed.
                var nullCm = CompleteMeasurementsViewModel.CompleteMeasurements.Where(u => u.Measurements.Count == 0);
                var nullMeasurements = CompleteMeasurementsViewModel.Measurements.Local.Where(m => m.Location == null);

                Application.Current.Dispatcher.Invoke(delegate
                {
                    CompleteMeasurementsViewModel.Measurements.RemoveRange(nullMeasurements);
                    DataContext.CompleteMeasurements.RemoveRange(nullCm);
                });

                // A single save covers every removal made in this method.
                Application.Current.Dispatcher.Invoke(delegate { SaveDatabase(); });
            });
        }


        /// <summary>
        /// Saves under DatabaseLock, so only one save runs at a time. It raises UpdateDBSaveStatus
        /// while holding the lock. A validation error and any other exception are both logged, and
        /// the user is offered a restart.
        /// </summary>
        public void SaveDatabase()
        {
            lock (DatabaseLock)
            {
                this.SavingDatabase = true;
                try
                {
                    Console.WriteLine("saving database");
                    // Handlers of UpdateDBSaveStatus run inside the lock and before SaveChanges.
                    OnUpdateDBSaveStatus(this, new EventArgs());
                    try
                    {
                        DataContext.SaveChanges();
                    }
                    //unclear what the exception is exactly so we do this
                    catch (AccessViolationException)
                    {
                    }

                    Console.WriteLine("saved database");

                }
                catch (DbEntityValidationException e)
                {
                    // Builds one line per failing entity, one per failing property, and the inner
                    // message if there is one.
                    List<string> errors = new List<string>();

                    foreach (var validationResult in e.EntityValidationErrors)
                    {
                        errors.Add(string.Format(@"{0}: Entity of type ""{1}"" in state ""{2}"" has the following validation errors:",
                            DateTime.Now, validationResult.Entry.Entity.GetType().Name, validationResult.Entry.State));
                        foreach (var validationError in validationResult.ValidationErrors)
                        {
                            errors.Add(string.Format(@"- Property: ""{0}"", Error: ""{1}""",
                                validationError.PropertyName, validationError.ErrorMessage));
                        }
                    }
                    if (e.InnerException != null)
                    {
                        errors.Add(e.InnerException.Message);
                    }
                    errors.Add("\n\n");

                    Logger.Log("db error 1", EZMetrology.LogType.Fatal, e);
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        // Yes saves the settings, restarts and exits. No leaves the unsaved
                        // changes in the context.
                        if (DXMessageBox.Show(System.Windows.Application.Current.MainWindow, "An error occured while writing to the database. Please restart to prevent data loss.\n\nRestart now?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                        {
                            App.SessionSettings.SaveSettings();
                            System.Windows.Forms.Application.Restart();
                            Environment.Exit(1);
                        }
                    });

                }
                catch (Exception e)
                {
                    Logger.Log("db error 2", EZMetrology.LogType.Fatal, e);
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        if (DXMessageBox.Show(System.Windows.Application.Current.MainWindow, "An error occured while writing to the database. Please restart to prevent data loss.\n\nRestart now?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                        {
                            App.SessionSettings.SaveSettings();
                            System.Windows.Forms.Application.Restart();
                            Environment.Exit(1);
                        }
                    });

                }
                // Reached after either catch unless the user chose a restart, so the flag is
                // cleared whether or not the save succeeded.
                this.SavingDatabase = false;
            }
        }

        /// <summary>
        /// Checks SavingDatabase on a pool thread and then runs SaveDatabase on the UI thread. The
        /// pool thread waits for the save to finish.
        /// </summary>
        public Task SaveDatabaseAsync()
        {
            return Task.Run(() =>
            {
                if (!SavingDatabase)
                {
                    Application.Current.Dispatcher.Invoke(delegate { SaveDatabase(); });
                }
            });
        }

        #endregion

        #region Theme
        private Theme selectedusertheme;
        public Theme SelectedUserTheme
        {
            get
            {
                return selectedusertheme;
            }
            set
            {
                // Setting a value raises ThemeChanged every time, even when it is unchanged.
                selectedusertheme = value;
                this.OnThemeChanged(this, new EventArgs());
            }
        }
        public event EventHandler<EventArgs> ThemeChanged;

        public void OnThemeChanged(object sender, EventArgs e)
        {
            // Copying the delegate first keeps a handler removed between the check and the call
            // from causing a null call.
            EventHandler<EventArgs> handler = this.ThemeChanged;
            if (handler == null)
                return;
            handler(sender, e);
        }

        public void Theme_Changed()
        {
        }
        #endregion


        #region EZSpeed, Energy Data Download

        /// <summary>
        /// Writes the pressure curves of one complete measurement to CSV or to a new Excel sheet.
        /// Each gauge's curve gets a device column and a pressure column, and the time comes last.
        /// A measurement that is not found, or that has no pressure measurements, writes nothing.
        /// </summary>
        public Task ExportPressureData(bool isCsv, string path, Guid id)
        {
            return Task.Run(delegate
            {
                var cm = CompleteMeasurementsViewModel.CompleteMeasurements.FirstOrDefault(_ => _.Id == id);
                if (cm != null)
                {
                    // Get all the distinct pressure devices in this CM
                    var measurements = cm.Measurements.Where(_ => _.EZDevice_Type == DeviceType.EZPressure).ToList();
                    // One entry per distinct serial, kept in first-seen order. That order sets the
                    // column order of the export.
                    List<string> pressureDevices = measurements.Select(u => u.EZDevice_Serial).Distinct().ToList();
                    List<List<CurveData>> gaugeCurves = new List<List<CurveData>>();
                    for (int j = 0; j < pressureDevices.Count(); j++)
                    {
                        // A curve belongs to a gauge when the last four characters of its
                        // DeviceName equal the serial, so a DeviceName ending in 1234 matches
                        // serial 1234. Substring throws when a name is shorter than four
                        // characters.
                        gaugeCurves.Add(cm.CurveData.Select(c => c).Where(_ =>
                            _.DeviceName.Substring(_.DeviceName.Length - 4, 4) == pressureDevices[j])
                            .OrderBy(_ => _.Time).ToList());
                    }
                    if (gaugeCurves.Count == 0)
                    {
                        return;
                    }
                    if (isCsv)
                    {
                        try
                        {
                            // FileMode.Create replaces an existing file. Other programs may read
                            // it while it is being written.
                            using (System.IO.StreamWriter file = new System.IO.StreamWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read)))
                            {
                                for (int i = 0; i < pressureDevices.Count; i++)
                                {
                                    // Two gauges give the header
                                    // device,pressure<unit>,device,pressure<unit>,time(ms).
                                    file.Write("device,pressure" + EZMetrology.Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits) + ",");
                                }
                                file.WriteLine("time(ms)");
                                // Rows stop at the shortest gauge curve, so curves of 120 and 118
                                // points give 118 rows.
                                for (int j = 0; j < gaugeCurves.Min(d => d.Count); j++)
                                {
                                    string data = "";
                                    for (int k = 0; k < pressureDevices.Count(); k++)
                                    {
                                        // A row pairs the j-th point of every gauge, so every
                                        // gauge list is indexed with the same j and the rows
                                        // end with the shortest list. The time comes from the
                                        // first gauge's curve.
                                        data += gaugeCurves[k][j].DeviceName + "," + UnitConverters.ConvertPressureUnits(gaugeCurves[k][j].RawValue) + ",";
                                    }
                                    // The row ends with the time from the first gauge's curve.
                                    file.WriteLine((data + (gaugeCurves[0][j].Time)));
                                }
                            }
                        }
                        catch (Exception)
                        {


                            // On any write error the user can close the file and press OK. That
                            // starts a new export task that is not awaited, and the loop runs only
                            // once either way.
                            bool fileNotWritten = true;
                            while (fileNotWritten == true)
                            {
                                var result1 = DXMessageBox.Show("You are trying to overwrite an open file\n" +
                                                        "If you want to continue, please close the open file and hit ok or cancel to exit.", "Close open file",
                                                        MessageBoxButton.OKCancel);

                                if (result1 == MessageBoxResult.OK)
                                {
                                    fileNotWritten = false;
                                    ExportPressureData(isCsv, path, id);
                                }
                                else
                                {
                                    break;
                                }
                            }


                        }
                    }
                    else
                    {
                        // An existing file is deleted first, so the package starts from an empty
                        // workbook.
                        FileInfo newFile = new FileInfo(path);
                        if (newFile.Exists)
                        {
                            File.Delete(newFile.FullName);
                        }
                        using (ExcelPackage excel = new ExcelPackage(newFile))
                        {
                            ExcelWorksheet sh1 = excel.Workbook.Worksheets.Add("Data");
                            // Columns are single letters A to Z, two for each gauge plus one for
                            // time. Three gauges fill A to F with time in G, and more than 12
                            // gauges would index past Z.
                            char[] letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
                            int a = 0;
                            sh1.Row(1).Style.Font.Bold = true;
                            for (int i = 0; i < pressureDevices.Count(); i++)
                            {
                                sh1.Cells[letters[a++].ToString() + "1"].Value = "device";
                                sh1.Cells[letters[a++].ToString() + "1"].Value = "pressure(" + EZMetrology.Utility.GetUnitAbbrevation(App.SessionSettings.PressureUnits) + ")";
                            }
                            sh1.Cells[letters[a] + "1"].Value = "time(sec)";
                            for (int j = 0; j < gaugeCurves.Min(d => d.Count); j++)
                            {
                                a = 0;
                                for (int i = 0; i < pressureDevices.Count(); i++)
                                {
                                    // Data starts on row 2 because row 1 holds the bold headers.
                                    sh1.Cells[letters[a].ToString() + (j + 2)].Value = gaugeCurves[i][j].DeviceName;
                                    a++;
                                    sh1.Cells[letters[a].ToString() + (j + 2)].Value = UnitConverters.ConvertPressureUnits(gaugeCurves[i][j].RawValue);
                                    a++;
                                }
                                sh1.Cells[letters[a].ToString() + (j + 2)].Value = gaugeCurves[0][j].Time;
                            }
                            // Dimension covers the headers and all rows written, so every used
                            // column is autofitted.
                            sh1.Cells[sh1.Dimension.Address].AutoFitColumns();
                            excel.Save();
                        }
                    }
                }
            });
        }


        /// <summary>
        /// Exports the averaged force and speed graph data the child view model currently holds,
        /// not the curves stored on the measurement. The measurement is only checked to exist in
        /// the context. Each device's force and speed points are sorted by time and paired by
        /// position, and pairing stops at the shorter list.
        /// </summary>
        public Task ExportEnergyData(bool isCsv, string path, Guid id)
        {
            return Task.Run(delegate
            {
                var dataSpeed = CompleteMeasurementsViewModel.CurrentSpeedAverageGraphData;
                var dataForce = CompleteMeasurementsViewModel.CurrentForceAverageGraphData;
                var cm = DataContext.CompleteMeasurements.FirstOrDefault(_ => _.Id == id);
                if (cm != null)
                {
                    // Devices are taken from the force data, so a device with only speed points is
                    // left out.
                    var deviceNames = dataForce.Select(u => u.DeviceName).Distinct();

                    if (isCsv)
                    {
                        try
                        {
                            using (System.IO.StreamWriter file = new System.IO.StreamWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read)))
                            {
                                // One header line, then one line per paired point in the form
                                // device, force, speed, time.
                                file.WriteLine("device,force(" + EZMetrology.Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits) + "), speed(" + EZMetrology.Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits) + "),time(sec)");
                                foreach (var device in deviceNames)
                                {
                                    var speedPoints = dataSpeed.Where(d => d.DeviceName == device).OrderBy(p => p.Time).ToList();
                                    var forcePoints = dataForce.Where(d => d.DeviceName == device).OrderBy(p => p.Time).ToList();
                                    for (int j = 0; j < speedPoints.Count && j < forcePoints.Count; j++)
                                    {
                                        var y = UnitConverters.ConvertForceUnits(forcePoints[j].RawValue, App.SessionSettings.EnergyForceUnits);
                                        var x = UnitConverters.ConvertSpeedUnits(speedPoints[j].RawValue, App.SessionSettings.EnergySpeedUnits);
                                        // Each row takes its time from the speed point.
                                        var t = speedPoints[j].Time;
                                        file.WriteLine("{0},{1},{2},{3}", device, y, x, t);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Same retry as the pressure export: OK starts a new export task that
                            // is not awaited.
                            bool fileNotWritten = true;
                            while (fileNotWritten == true)
                            {
                                var result1 = DXMessageBox.Show("You are trying to overwrite an open file\n" +
                                                        "If you want to continue, please close the open file and hit ok or cancel to exit.", "Close open file",
                                                        MessageBoxButton.OKCancel);

                                if (result1 == MessageBoxResult.OK)
                                {
                                    fileNotWritten = false;
                                    ExportEnergyData(isCsv, path, id);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }


                    }
                    else
                    {
                        FileInfo newFile = new FileInfo(path);
                        if (newFile.Exists)
                        {
                            // If an existing file cannot be deleted, the error is shown and no
                            // workbook is written. Exceptions other than IOException are not
                            // caught here.
                            try
                            {
                                File.Delete(newFile.FullName);
                            }
                            catch (IOException e)
                            {
                                newFile = null;
                                Application.Current.Dispatcher.Invoke(delegate { DXMessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); });
                            }
                        }
                        if (newFile != null)
                        {

                            using (ExcelPackage excel = new ExcelPackage(newFile))
                            {
                                ExcelWorksheet sh1 = excel.Workbook.Worksheets.Add("Data");
                                // Rows continue across devices. A device with 3 pairs fills rows 2
                                // to 4, and the next device starts at row 5.
                                int k = 2;
                                sh1.Row(1).Style.Font.Bold = true;
                                sh1.Cells["a1"].Value = "device";
                                sh1.Cells["b1"].Value = "force(" + EZMetrology.Utility.GetUnitAbbrevation(App.SessionSettings.EnergyForceUnits) + ")";
                                sh1.Cells["c1"].Value = "speed(" + EZMetrology.Utility.GetUnitAbbrevation(App.SessionSettings.EnergySpeedUnits) + ")";
                                sh1.Cells["d1"].Value = "time(ms)";
                                foreach (var device in deviceNames)
                                {
                                    var speedPoints = dataSpeed.Where(d => d.DeviceName == device).OrderBy(p => p.Time).ToList();
                                    var forcePoints = dataForce.Where(d => d.DeviceName == device).OrderBy(p => p.Time).ToList();
                                    for (int j = 0; j < speedPoints.Count && j < forcePoints.Count; j++)
                                    {
                                        var y = UnitConverters.ConvertForceUnits(forcePoints[j].RawValue, App.SessionSettings.EnergyForceUnits);
                                        var x = UnitConverters.ConvertSpeedUnits(speedPoints[j].RawValue, App.SessionSettings.EnergySpeedUnits);
                                        var t = speedPoints[j].Time;
                                        sh1.Cells["a" + k].Value = device;
                                        sh1.Cells["b" + k].Value = y;
                                        sh1.Cells["c" + k].Value = x;
                                        sh1.Cells["d" + k].Value = t;
                                        k++;
                                    }
                                }
                                sh1.Cells[sh1.Dimension.Address].AutoFitColumns();
                                excel.Save();
                            }
                        }
                    }
                }
            });
        }

        #region Barcode Scanner

        /// <summary>
        /// Subscribes to the first scanner found and returns Normal. It returns NotFound when there
        /// is no scanner and CouldNotConnect, after logging, when the lookup or subscription
        /// throws. Each successful call adds another subscription, so a barcode then runs the
        /// handler once per call.
        /// </summary>
        public Task<BarcodeScannerResult> ConnectBarcodeReader()
        {
            return Task.Run(() =>
            {
                try
                {
                    // Only the first scanner in the list is used.
                    var scanner = MotorolaBarcodeScanner.Scanners.FirstOrDefault();

                    if (scanner != null)
                    {
                        scanner.OnBarCodeReceived += OnBarCodeReceived;
                    }
                    else
                    {
                        return BarcodeScannerResult.NotFound;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("scanner connect", LogType.Error, e);

                    return BarcodeScannerResult.CouldNotConnect;
                }

                return BarcodeScannerResult.Normal;
            });
        }

        /// <summary>
        /// Passes the selected location's name, or "No Door Selected" when none is selected,
        /// together with the scanned barcode to CreateVehicle. Any failure while refreshing the
        /// window title is ignored.
        /// </summary>
        private void OnBarCodeReceived(object sender, BarcodeReceivedEventArgs e)
        {
            LocationViewModel?.CreateVehicle(LocationViewModel.SelectedLocation != null ? LocationViewModel.SelectedLocation.Name : "No Door Selected", e.Barcode, "", "", false);
            try
            {
                ((Audit.MainWindow)System.Windows.Application.Current.MainWindow).UpdateWindowTitle();
            }
            catch { }
        }

        public Task DisconnectBarcodeScanner()
        {
            return Task.Run(() =>
            {
            });
        }
        #endregion

        #endregion

        #region Event Map events
        /// <summary>
        /// Raised when new measurements are placed in the unassigned location.
        /// </summary>
        public event EventHandler<EventArgs> UpdateStatus;

        public void OnUpdateStatus(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = this.UpdateStatus;
            if (handler == null)
                return;
            handler(sender, e);
        }


        /// <summary>
        /// Raised by DownloadData once a download has put at least one point on the measurement,
        /// before it saves.
        /// </summary>
        public event EventHandler<EventArgs> UpdateDownloadStatus;
        public void OnUpdateDownloadStatus(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = this.UpdateDownloadStatus;
            if (handler == null)
                return;
            handler(sender, e);
        }


        /// <summary>
        /// Raised by SaveDatabase while it holds DatabaseLock, so its handlers run inside the lock.
        /// </summary>
        public event EventHandler<EventArgs> UpdateDBSaveStatus;
        public void OnUpdateDBSaveStatus(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = this.UpdateDBSaveStatus;
            if (handler == null)
                return;
            handler(sender, e);
        }


        public event EventHandler<EventArgs> NotifyUserAddedVinTwice;
        /// <summary>
        /// The constructor subscribes this method to LocationViewModel's event of the same name, so
        /// that event is raised again here with the original sender.
        /// </summary>
        public void OnNotifyUserAddedVinTwice(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = this.NotifyUserAddedVinTwice;
            if (handler == null)
                return;
            handler(sender, e);
        }
        #endregion

    }
}
