/*
 * Groups single device readings into complete measurements, publishes them for display and charts,
 * and filters and derives the curves shown for them. MeasurementAddedFromDevice collects readings
 * into the current complete measurement. In manual mode a measurement is closed when the expected
 * reading count is reached or when measurementTimer fires. In EZTouch USB mode readings wait in
 * PendingEZTouchMeasurement until the group is full or the handover timer fires, and
 * measurementTimer then closes it. Closed measurements go into the Entity Framework local
 * collection and the graph collections. GraphCurves and the moving-average methods build force,
 * speed, pressure and angle curves for one selected measurement.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using EZMetrology.Collections;
using EZMetrology;
using DevExpress.Xpf.Core;
using System.ComponentModel;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data.Models;
using EZMetrology.EZAnything.Data;
using MoreLinq;

namespace Audit.Data.ViewModels {
    /// <summary>
    ///  IDisposable because of the timer
    /// </summary>
    public class CompleteMeasurementsViewModel : BindableBase, IDisposable {
        #region Static Fields
        /// <summary>
        /// Timeout for manual-mode grouping, 5000 ms by default and changeable through
        /// ChangeMeasurementTimeout. When it fires, MeasurementTimerComplete closes whatever
        /// readings have arrived and reports active devices that sent none.
        /// </summary>
        private readonly System.Timers.Timer measurementTimer = new System.Timers.Timer(5000);
        /// <summary>
        /// This is the EZTouch handover delay of 10 s; its handler passes the readings of
        /// PendingEZTouchMeasurement on as the current measurement.
        /// </summary>
        public readonly System.Timers.Timer ezTouchHandoverTimer = new System.Timers.Timer(10000);

        #endregion Static Fields
        #region Public Fields
        /// <summary>
        /// Static, so every instance of this view model shares one lock. Both timer handlers take
        /// it while they read or replace currentCompleteMeasurement.
        /// </summary>
        public static readonly object MeasurementLocker = new object();
        public static readonly object DownloadLocker = new object();
        /// <summary>
        /// One-shot request read by MeasurementTimerComplete: if an EZTouch USB device is
        /// connected, DownloadData is raised on the UI thread and the flag is reset to false.
        /// </summary>
        public bool DownloadLastData;
        /// <summary>
        /// Same one-shot pattern for StopAndDownloadData, but only checked when DownloadLastData is
        /// false on that tick.
        /// </summary>
        public bool DownloadStopAndDownload;
        public DbSet<Measurement> Measurements;
        public DbSet<CompleteMeasurement> completeMeasurements;
        public DbSet<CurveData> curveData;
        /// <summary>
        /// In EZTouch mode its Count is the number of readings that make a full group.
        /// MeasurementTimerComplete clears it after each measurement it closes.
        /// </summary>
        public List<EZSimpleDevice> CurrentlyConnectedDevices = new List<EZSimpleDevice>();
        /// <summary>
        /// Readings that arrive in EZTouch mode collect here. The object is replaced with a fresh
        /// instance after each handover, so the handed-over instance is not reused.
        /// </summary>
        public CompleteMeasurement PendingEZTouchMeasurement = new CompleteMeasurement();
        #endregion Public Fields

        #region Private Fields
        private CompleteMeasurement currentCompleteMeasurement;
        private Guid lastCompleteMeasurementId;
        private bool ezTouchHandoverInProgress = false;
        /// <summary>
        /// The device list from the most recent MeasurementAddedFromDevice call. It stays null
        /// until that method runs, and the timer handler and the manual-mode completion count both
        /// read it.
        /// </summary>
        private IEnumerable<EZSimpleDevice> latestConnectedDevices;
        private bool measurementInProgress;
        private List<Measurement> manualmodeindividualmeasurements = new List<Measurement>();
        /// <summary>
        /// True when the current thread's culture uses a comma decimal separator. It selects how
        /// CompleteMeasurement.TimeStamp is parsed into Date in InitializeMeasurements and
        /// FilterMeasurementsByLocation.
        /// </summary>
        public bool EUStandard;
        /// <summary>
        /// Reentrancy guard for the viewed branch of FilterMeasurementsByLocation. While it is
        /// true, a second call for a viewed location does nothing.
        /// </summary>
        public bool filtering = false;
        private CompleteMeasurement manualModeCompleteMeasurement;
        public bool downloadingdataalready = false;
        double EnergyCount = 0;

        #endregion Private Fields
        /// <summary>
        /// The three DbSets come from the caller's context. Measurements and complete measurements
        /// are loaded into their Local collections here, while curveData is only stored. Graph
        /// collections start empty and both timers are wired but not started.
        /// </summary>
        public CompleteMeasurementsViewModel(DbSet<CompleteMeasurement> newCompletements, DbSet<Measurement> newMeasurements, DbSet<CurveData> newCurveData) {
            Measurements = newMeasurements;

            // Load fills Measurements.Local, which every Filter*GraphMeasurements method queries.
            // Without it those collections would start empty.
            Measurements.Load();

            curveData = newCurveData;

            completeMeasurements = newCompletements;

            completeMeasurements.Load();

            currentCompleteMeasurement = null;
            lastCompleteMeasurementId = Guid.Empty;

            // AutoReset is true, so the timer keeps firing every interval until a handler calls
            // Stop.
            measurementTimer.Elapsed += MeasurementTimerComplete;
            measurementTimer.AutoReset = true;
            CurrentEZPressureGraphData = new List<CurveData>();
            CurrentForceAndSpeedGraphData = new List<CurveData>();
            CurrentForceAverageGraphData = new List<CurveData>();
            CurrentSpeedAverageGraphData = new List<CurveData>();
            CurrentForceAngleAverageGraphData = new List<CurveData>();
            CurrentSpeedAngleAverageGraphData = new List<CurveData>();
            CurrentAngleGraphData = new List<CurveData>();
            CurrentAngleForceGraphData = new List<CurveData>();
            FilteredMeasurements = new BulkObservableCollection<CompleteMeasurement>();
            CurrentEZSpeedGraphData = new BulkObservableCollection<Measurement>();
            CurrentEZEnergySpeedGraphData = new BulkObservableCollection<Measurement>();
            CurrentEZEnergyForceGraphData = new BulkObservableCollection<Measurement>();
            CurrentEZEnergyAngleGraphData = new BulkObservableCollection<Measurement>();
            CurrentEnergyAngleThetaVlaues = new BulkObservableCollection<double>();
            CurrentEnergyGraphData = new BulkObservableCollection<Measurement>();
            CurrentKineticGraphData = new BulkObservableCollection<Measurement>();

            // AutoReset is true here as well, so the handler has to call Stop itself to keep the
            // handover from repeating every 10 s.
            ezTouchHandoverTimer.Elapsed += EZTouchHandoverTimer_Elapsed;
            ezTouchHandoverTimer.AutoReset = true;


            // The culture is read once at construction. A culture change later does not update
            // EUStandard.
            if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",") {
                EUStandard = true;
            } else {
                EUStandard = false;
            }

        }

        #region Public Properties

        public List<CurveData> CurrentEZPressureGraphData { get; private set; }
        public List<CurveData> CurrentForceAndSpeedGraphData { get; private set; }
        public List<CurveData> CurrentForceAverageGraphData { get; private set; }
        public List<CurveData> CurrentSpeedAverageGraphData { get; private set; }
        public List<CurveData> CurrentForceAngleAverageGraphData { get; private set; }
        public List<CurveData> CurrentSpeedAngleAverageGraphData { get; private set; }
        public List<CurveData> CurrentAngleGraphData { get; private set; }
        public List<CurveData> CurrentAngleForceGraphData { get; private set; }
        public BulkObservableCollection<Measurement> CurrentEZSpeedGraphData { get; private set; }
        public BulkObservableCollection<Measurement> CurrentEnergyGraphData { get; private set; }
        public BulkObservableCollection<Measurement> CurrentKineticGraphData { get; private set; }

        public BulkObservableCollection<Measurement> CurrentEZEnergySpeedGraphData {
            get;
            private set;
        }
        public BulkObservableCollection<Measurement> CurrentEZEnergyForceGraphData {
            get;
            private set;
        }
        public BulkObservableCollection<Measurement> CurrentEZEnergyAngleGraphData {
            get;
            private set;
        }


        public BulkObservableCollection<double> CurrentEnergyAngleThetaVlaues { get; private set; }
        public BulkObservableCollection<CompleteMeasurement> FilteredMeasurements { get; private set; }

        /// <summary>
        /// Exposes the EF Local collection directly. Adding a CompleteMeasurement to it makes the
        /// context track that entity as Added, so it is written on the next SaveChanges.
        /// </summary>
        public ObservableCollection<CompleteMeasurement> CompleteMeasurements => completeMeasurements.Local;

        public CompleteMeasurement CurrentCompleteMeasurement {
            get { return currentCompleteMeasurement; }
            set { this.SetValue(ref currentCompleteMeasurement, value, "CurrentCompleteMeasurement"); }
        }

        /// <summary>
        /// Set to the Id of every measurement closed by the timer handler, the count check or the
        /// duplicate path.
        /// </summary>
        public Guid LastCompleteMeasurementId {
            get { return lastCompleteMeasurementId; }
            set { this.SetValue(ref lastCompleteMeasurementId, value, "LastCompleteMeasurementId"); }
        }

        public bool MeasurementInProgress {
            get { return measurementInProgress; }
            set { this.SetValue(ref measurementInProgress, value, "MeasurementInProgress"); }
        }

        #endregion Public Properties


        #region Public Methods

        /// <summary>
        /// Stops both timers so no Elapsed handler runs after the view model is discarded.
        /// </summary>
        public void Dispose() {
            measurementTimer.Dispose();
            ezTouchHandoverTimer.Dispose();
        }

        /// <summary>
        /// For example, 7.5 seconds becomes an Interval of 7500 ms. The new interval also affects a
        /// timer that is already running.
        /// </summary>
        public void ChangeMeasurementTimeout(double seconds) {
            // Timer's property is in milliseconds
            measurementTimer.Interval = seconds * 1000;
        }

        /// <summary>
        /// Rebuilds the speed graph collection from all loaded measurements of type Speed at viewed
        /// locations. When activeOnly is true, the location must also be active. Each included
        /// measurement gets the session speed unit.
        /// </summary>
        public void FilterSpeedGraphMeasurements(bool activeOnly) {
            if (activeOnly) {
                // Any exception, for example a measurement with a null Location, is swallowed.
                // CurrentEZSpeedGraphData then keeps its previous instance and contents.
                try {


                    CurrentEZSpeedGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(
                                m => m.Location.IsActive && m.Location.IsViewed && m.Type == MeasurementType.Speed)
                            );

                    foreach (Measurement s in CurrentEZSpeedGraphData) {
                        s.Unit = App.SessionSettings.SpeedUnits;
                    }
                } catch {

                }


            } else {
                CurrentEZSpeedGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(m => m.Location.IsViewed && m.Type == MeasurementType.Speed)
                            );
                foreach (Measurement s in CurrentEZSpeedGraphData) {
                    s.Unit = App.SessionSettings.SpeedUnits;
                }
            }
        }

        /// <summary>
        /// Returns the checked rows in the order they appear in FilteredMeasurements. An empty
        /// filter gives an empty list.
        /// </summary>
        public List<CompleteMeasurement> GetSelectedMeasurements() {
            List<CompleteMeasurement> selectedmeasurements = new List<CompleteMeasurement>();

            foreach (CompleteMeasurement completeMeasurement in FilteredMeasurements) {
                if (completeMeasurement.IsSelected) {
                    selectedmeasurements.Add(completeMeasurement);
                }
            }
            return selectedmeasurements;
        }

        /// <summary>
        /// Gives the positions of checked rows. For rows A(selected), B, C(selected), the result is
        /// [0, 2].
        /// </summary>
        public List<int> GetSelectedMeasurementsIndex() {
            List<int> selectedmeasurements = new List<int>();

            foreach (CompleteMeasurement completeMeasurement in FilteredMeasurements) {

                if (completeMeasurement.IsSelected == true) {

                    // IndexOf returns the first match, so an item listed twice yields its first
                    // index both times. The scan also makes the method quadratic in the list
                    // length.
                    int currentmeasurementindex = FilteredMeasurements.IndexOf(completeMeasurement);
                    selectedmeasurements.Add(currentmeasurementindex);
                }
            }
            return selectedmeasurements;
        }

        /// <summary>
        /// Same pattern as FilterSpeedGraphMeasurements for Energy readings, but no unit is set. In
        /// the activeOnly branch, exceptions are swallowed and the old collection stays.
        /// </summary>
        public void FilterEnergyGraphMeasurements(bool activeOnly) {

            if (activeOnly) {
                try {
                    CurrentEnergyGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(
                                m => m.Location.IsActive && m.Location.IsViewed && m.Type == MeasurementType.Energy)
                            );

                } catch {

                }
            } else {
                CurrentEnergyGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(m => m.Location.IsViewed && m.Type == MeasurementType.Energy)
                            );
            }
        }
        /// <summary>
        /// Limits Speed readings to those from EZEnergy devices, so EZSpeed readings never appear
        /// in this collection.
        /// </summary>
        public void FilterEnergySpeedGraphMeasurements(bool activeOnly) {

            if (activeOnly) {
                try {
                    CurrentEZEnergySpeedGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(
                                m => m.Location.IsActive && m.Location.IsViewed && m.Type == MeasurementType.Speed &&
                                     m.EZDevice_Type == DeviceType.EZEnergy)
                            );

                } catch {

                }
            } else {
                CurrentEZEnergySpeedGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(m => m.Location.IsViewed && m.Type == MeasurementType.Speed &&
                                                          m.EZDevice_Type == DeviceType.EZEnergy)
                            );

            }
        }
        /// <summary>
        /// Force readings from EZEnergy devices, built with the same viewed and active rules as the
        /// other filters.
        /// </summary>
        public void FilterEnergyForceGraphMeasurements(bool activeOnly) {

            if (activeOnly) {
                try {
                    CurrentEZEnergyForceGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(
                                m => m.Location.IsActive && m.Location.IsViewed && m.Type == MeasurementType.Force &&
                                     m.EZDevice_Type == DeviceType.EZEnergy)
                            );

                } catch {

                }
            } else {
                CurrentEZEnergyForceGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(m => m.Location.IsViewed && m.Type == MeasurementType.Force &&
                                                          m.EZDevice_Type == DeviceType.EZEnergy)
                            );

            }
        }
        /// <summary>
        /// Angle readings from EZEnergy devices. Unlike AddMeasurementsToGraphs, nothing else adds
        /// to this collection in this class.
        /// </summary>
        public void FilterEnergyAngleGraphMeasurements(bool activeOnly) {

            if (activeOnly) {
                try {
                    CurrentEZEnergyAngleGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(
                                m => m.Location.IsActive && m.Location.IsViewed && m.Type == MeasurementType.Angle &&
                                                          m.EZDevice_Type == DeviceType.EZEnergy)
                            );

                } catch {

                }
            } else {
                CurrentEZEnergyAngleGraphData =
                        new BulkObservableCollection<Measurement>(
                            Measurements.Local.Where(m => m.Location.IsViewed && m.Type == MeasurementType.Angle &&
                                                          m.EZDevice_Type == DeviceType.EZEnergy)
                            );

            }
        }

        public void FilterKineticGraphMeasurements(bool activeOnly) {

        }

        /// <summary>
        /// e.NewItems must hold CompleteMeasurement objects. Items with no location or an unviewed
        /// location are dropped.
        /// </summary>
        public void AddMeasurementIfViewed(NotifyCollectionChangedEventArgs e) {
            var addedItems = new List<CompleteMeasurement>();

            foreach (CompleteMeasurement item in e.NewItems.Cast<CompleteMeasurement>()) {
                var l = item.GetLocation();
                if (l != null) {
                    if (l.IsViewed) {
                        addedItems.Add(item);

                    }
                }
            }
            // FilteredMeasurements is bound to the UI, so the change is marshalled to the
            // dispatcher thread. Invoke blocks until AddRange has run.
            Application.Current.Dispatcher.Invoke(() => {
                FilteredMeasurements.AddRange(addedItems);
            }
            );
        }

        /// <summary>
        /// Routes a batch of readings into up to four graph collections, each checked on its own,
        /// so one reading can feed several graphs. Each session setting decides whether its graph
        /// accepts only active or viewed locations, or every reading of the matching type and
        /// device.
        /// </summary>
        public void AddMeasurementsToGraphs(List<Measurement> measurements) {
            if (measurements.Any(m => m.EZDevice_Type == DeviceType.EZSpeed)) {
                if (measurements.Any(m => m.Type == MeasurementType.Speed)) {
                    if (App.SessionSettings.ShowActiveDoorOnlyInGraph) {

                        // A placeholder location stops the IsActive check below from throwing on
                        // readings that have none. This happens only in the active-only branch.
                        foreach (Measurement m in measurements) {
                            if (m.Location == null) {
                                m.Location = new Location("Unassigned Location", new Vehicle("Unassigned Vehicle", "", ""), DoorLocation.None);
                            }
                        }

                        // Where is lazy. The unit loop enumerates it once, and AddRange evaluates
                        // the filter again on the UI thread, so the same readings are selected
                        // both times.
                        IEnumerable<Measurement> addedDeasurements = measurements.Where(
                            m => m.Type == MeasurementType.Speed && m.Location.IsActive && m.EZDevice_Type == DeviceType.EZSpeed);
                        foreach(Measurement m in addedDeasurements) {
                            m.Unit = App.SessionSettings.SpeedUnits;
                        }
                        // Send is the highest dispatcher priority, so the add runs before other
                        // queued UI work. Invoke waits for it to finish.
                        Application.Current.Dispatcher.Invoke(() => {

                            CurrentEZSpeedGraphData.AddRange(
                                addedDeasurements
                                );
                        }, DispatcherPriority.Send
                        );
                    } else {
                        IEnumerable<Measurement> addedDeasurements = measurements.Where(
                            m => m.Type == MeasurementType.Speed && m.EZDevice_Type == DeviceType.EZSpeed);
                        foreach (Measurement m in addedDeasurements) {
                            m.Unit = App.SessionSettings.SpeedUnits;
                        }
                        Application.Current.Dispatcher.Invoke(() => {
                            CurrentEZSpeedGraphData.AddRange(
                                addedDeasurements
                                );
                        }, DispatcherPriority.Send
                        );
                    }
                }
            }

            // Despite the setting's name, this branch filters on Location.IsViewed rather than
            // IsActive.
            if (measurements.Any(m => m.Type == MeasurementType.Energy)) {

                if (App.SessionSettings.ShowActiveDoorOnlyInEnergyGraph) {
                    // The lazy filter runs inside AddRange, so a reading with a null Location
                    // throws there. The exception passes back through Invoke and is swallowed
                    // here, dropping the whole energy batch.
                    try {
                        var addedMeasurements = measurements.Where(
                        m => m.Type == MeasurementType.Energy && m.Location.IsViewed);
                        Application.Current.Dispatcher.Invoke(() => {
                            CurrentEnergyGraphData.AddRange(
                                addedMeasurements
                                );
                        }, DispatcherPriority.Send
                        );
                    } catch {

                    }
                } else {
                    var addedMeasurements = measurements.Where(
                        m => m.Type == MeasurementType.Energy);
                    Application.Current.Dispatcher.Invoke(() => {
                        CurrentEnergyGraphData.AddRange(
                            addedMeasurements
                            );
                    }, DispatcherPriority.Send
                    );
                }
            }

            // EZEnergy speed readings get the session base radius and energy speed unit before
            // they are added, whichever branch applies.
            if (measurements.Any(m => m.EZDevice_Type == DeviceType.EZEnergy && m.Type == MeasurementType.Speed)) {
                if (App.SessionSettings.ShowActiveDoorOnlyInEnergySpeedGraph) {

                    IEnumerable<Measurement> addedMeasurements = measurements.Where(
                        m => m.Type == MeasurementType.Speed && m.Location.IsViewed && m.EZDevice_Type == DeviceType.EZEnergy);
                    foreach (Measurement m in addedMeasurements) {
                        // Overwrites any radius the reading already had, for each reading that
                        // passes the filter.
                        m.Radius = App.SessionSettings.EzEnergyRaBase;
                        m.Unit = App.SessionSettings.EnergySpeedUnits;
                    }

                    Application.Current.Dispatcher.Invoke(() => {
                        CurrentEZEnergySpeedGraphData.AddRange(
                            addedMeasurements
                            );
                    }, DispatcherPriority.Send
                    );
                } else {
                    IEnumerable<Measurement> addedMeasurements = measurements.Where(
                        m => m.Type == MeasurementType.Speed && m.EZDevice_Type == DeviceType.EZEnergy);
                    foreach (Measurement m in addedMeasurements) {
                        m.Radius = App.SessionSettings.EzEnergyRaBase;
                        m.Unit = App.SessionSettings.EnergySpeedUnits;
                    }
                    Application.Current.Dispatcher.Invoke(() => {
                        CurrentEZEnergySpeedGraphData.AddRange(
                            addedMeasurements
                            );
                    }, DispatcherPriority.Send
                    );
                }
            }

            // EZEnergy force readings only have their ForceUnit set, and no radius.
            if (measurements.Any(m => m.EZDevice_Type == DeviceType.EZEnergy && m.Type == MeasurementType.Force)) {
                if (App.SessionSettings.ShowActiveDoorOnlyInEnergyForceGraph) {

                    IEnumerable<Measurement> addedMeasurements = measurements.Where(
                        m => m.Type == MeasurementType.Force && m.Location.IsViewed &&
                             m.EZDevice_Type == DeviceType.EZEnergy);

                    foreach (Measurement m in addedMeasurements) {
                        m.ForceUnit = App.SessionSettings.EnergyForceUnits;
                    }

                    Application.Current.Dispatcher.Invoke(() => {

                        CurrentEZEnergyForceGraphData.AddRange(
                            addedMeasurements
                            );
                    }, DispatcherPriority.Send
                    );
                } else {
                    IEnumerable<Measurement> addedMeasurements = measurements.Where(
                        m => m.Type == MeasurementType.Force && m.EZDevice_Type == DeviceType.EZEnergy);

                    foreach (Measurement m in addedMeasurements) {
                        m.ForceUnit = App.SessionSettings.EnergyForceUnits;
                    }

                    Application.Current.Dispatcher.Invoke(() => {

                        CurrentEZEnergyForceGraphData.AddRange(
                            addedMeasurements
                            );
                    }, DispatcherPriority.Send
                    );

                }
            }


        }

        /// <summary>
        /// Does nothing for a null or unviewed location. A complete measurement belongs to the
        /// location of its first reading. Matching ones get a display Date and are appended to
        /// FilteredMeasurements without a duplicate check, and the location's readings go to the
        /// graphs.
        /// </summary>
        public void InitializeMeasurements(Location location) {
            //Initialize canvas and datagrid

            if (location != null) {
                if (location.IsViewed == true) {

                    // The query runs against the database through the DbSet, not against Local,
                    // and ToList materializes it before the loop.
                    var measurementlist =
                           completeMeasurements.Where(
                               m => m.Measurements.Any()
                                   && location.Id ==
                                   m.Measurements.FirstOrDefault().Location.Id).ToList();


                    foreach (var complete in measurementlist) {
                        // With a comma-decimal culture, TimeStamp is parsed with the invariant
                        // culture. Otherwise it is parsed with the current culture. Either way the
                        // result is formatted as a short date in the current culture.
                        if (EUStandard == true) {
                            DateTime dt = Convert.ToDateTime(complete.TimeStamp, CultureInfo.InvariantCulture);
                            complete.Date = dt.ToShortDateString();
                        } else {
                            complete.Date = Convert.ToDateTime(complete.TimeStamp).Date.ToShortDateString();
                        }
                    }

                    // Graphs are fed from location.Measurements, not from the matched complete
                    // measurements, so readings of this location are included even if they belong
                    // to no complete measurement.
                    AddMeasurementsToGraphs(location.Measurements.ToList());

                    // Invoke is synchronous, so the caller returns only after the rows are
                    // visible.
                    Application.Current.Dispatcher.Invoke(() => {
                        FilteredMeasurements.AddRange(measurementlist);
                    }
                    );
                }
            }
        }

        /// <summary>
        /// The returned Task finishes when the dispatcher has run the work. All of it runs on the
        /// UI thread, so Task.Run only keeps the caller from blocking. A viewed location adds its
        /// measurements and graphs, and an unviewed one removes them.
        /// </summary>
        public Task FilterMeasurementsByLocation(Location location) {

            return Task.Run(() => {
                // Running on the dispatcher lets the bound collections be changed directly,
                // without separate Invoke calls.
                Application.Current.Dispatcher.Invoke(() => {
                    if (location.IsViewed == true) {
                        try {
                            // If another viewed-location filter is already running, this call
                            // returns without work and is not queued.
                            if (filtering == false) {
                                filtering = true;
                                var measurementlist =
                                  completeMeasurements.Where(
                                   m => m.Measurements.Any()
                                       && location.Id ==
                                       m.Measurements.FirstOrDefault().Location.Id).ToList();
                                foreach (var complete in measurementlist) {
                                    if (EUStandard == true) {
                                        DateTime dt = Convert.ToDateTime(complete.TimeStamp, CultureInfo.InvariantCulture);
                                        complete.Date = dt.ToShortDateString();
                                    } else {
                                        complete.Date = Convert.ToDateTime(complete.TimeStamp).Date.ToShortDateString();
                                    }
                                }
                                // Contains keeps a complete measurement from being listed twice
                                // when the same location is filtered again.
                                foreach (CompleteMeasurement cm in measurementlist) {
                                    if (!FilteredMeasurements.Contains(cm)) {
                                        FilteredMeasurements.Add(cm);
                                    }
                                }

                                AddMeasurementsToGraphs(location.Measurements.ToList());
                                filtering = false;
                            }
                        } catch {
                            // Clears the guard so a failed run does not block later calls. The
                            // exception itself is discarded.
                            filtering = false;
                        }
                    } else {
                        // Hiding a location also turns off ShowCurve on its complete measurements.
                        // GraphCurves reads that flag before drawing a pressure curve.
                        if (location.IsViewed == false) {
                            var measurementlist =
                                completeMeasurements.Where(
                                 m => m.Measurements.Any()
                                     && location.Id ==
                                     m.Measurements.FirstOrDefault().Location.Id).ToList();
                            foreach (var complete in measurementlist) {
                                if (EUStandard == true) {
                                    DateTime dt = Convert.ToDateTime(complete.TimeStamp, CultureInfo.InvariantCulture);
                                    complete.Date = dt.ToShortDateString();
                                } else {
                                    complete.Date = Convert.ToDateTime(complete.TimeStamp).Date.ToShortDateString();
                                }
                                complete.ShowCurve = false;
                            }
                            // Each graph collection is given every reading of the location.
                            // Readings that the collection does not hold are simply not removed.
                            try {
                                //Remove graphs
                                CurrentEZSpeedGraphData.RemoveRange(location.Measurements.ToList());
                                CurrentEnergyGraphData.RemoveRange(location.Measurements.ToList());
                                CurrentEZEnergyForceGraphData.RemoveRange(location.Measurements.ToList());
                                CurrentEZEnergySpeedGraphData.RemoveRange(location.Measurements.ToList());
                                CurrentEZEnergyAngleGraphData.RemoveRange(location.Measurements.ToList());

                                // Removal errors are swallowed along with errors from the graph
                                // removals, so a failure can leave some rows in place.
                                foreach (CompleteMeasurement cm in measurementlist) {
                                    if (FilteredMeasurements.Contains(cm)) {
                                        FilteredMeasurements.Remove(cm);
                                    }
                                }
                            } catch {
                            }
                        }
                    }

                }
                );
            });
        }

        /// <summary>
        /// Runs on a thread-pool thread when the grouping timeout expires. Under the lock it closes
        /// the current measurement, raises any requested download on the UI thread and builds a
        /// list of active devices that sent no reading. Outside the lock it warns the user about
        /// that list unless every active device is in EZTouch USB mode. With no current measurement
        /// it does nothing.
        /// </summary>
        private void MeasurementTimerComplete(object sender, ElapsedEventArgs e) {
            String deviceList = "";

            lock (MeasurementLocker) {
                if (currentCompleteMeasurement != null) {
            // Names of devices that already reported, compared below against active devices by
            // exact name.
            var measurementDeviceNames =
                currentCompleteMeasurement.Measurements.Select(
                    m => m.Device.Name).ToList();


                    try {
                        // Stopped first so a new grouping window starts only when the next reading
                        // arrives.
                        measurementTimer.Stop();

                        // Builds a comma list with a trailing ", " for each active device with no
                        // reading, for example "Left, Right, ".
                        foreach (var device in
                            latestConnectedDevices.Where(
                                d => d.SessionActive).Select(
                                    d => d.Name)) {
                            if (measurementDeviceNames
                                .FirstOrDefault(d => d == device) == null) {
                                deviceList += device + ", ";
                            }
                        }

                        // Location, VIN, description and vehicle name are copied from the first
                        // reading's location, so a first reading with no Location or Vehicle
                        // throws here and the exception is only logged.
                        if (currentCompleteMeasurement != null) {
                            currentCompleteMeasurement.Location =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Name;
                            currentCompleteMeasurement.Vin =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Vehicle.Vin;
                            currentCompleteMeasurement.Description =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Vehicle.Description;
                            currentCompleteMeasurement.Vehicle =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Vehicle.Name;

                            // Add CompleteMeasurement to CollectionViewSource of datagrid.ItemSource

                            CompleteMeasurements.Add(currentCompleteMeasurement);
                            AddMeasurementsToGraphs(currentCompleteMeasurement.Measurements.ToList());
                            LastCompleteMeasurementId = currentCompleteMeasurement.Id;

                            // DownloadLastData is checked first, so if both flags are set only
                            // DownloadData is raised on this tick. The other flag remains for a
                            // later tick.
                            if (CurrentlyConnectedDevices.Any(d => d.Mode == DeviceMode.EZTouchUSBMode) && DownloadLastData == true) {
                                Application.Current.Dispatcher.Invoke(() => {
                                    OnDownloadData(this, new EventArgs());
                                });
                                // Reset after raising so each request fires only once.
                                DownloadLastData = false;
                            } else if (CurrentlyConnectedDevices.Any(d => d.Mode == DeviceMode.EZTouchUSBMode) && DownloadStopAndDownload == true) {
                                Application.Current.Dispatcher.Invoke(() => {
                                    OnStopAndDownloadData(this, new EventArgs());
                                });
                                DownloadStopAndDownload = false;
                            }
                            // Clearing the field lets the next incoming reading start a new
                            // complete measurement. The property-change notification is bypassed,
                            // and only the "UpdateDatabase" name is raised.
                            currentCompleteMeasurement = null;
                            OnPropertyChanged("UpdateDatabase");
                        }


                        MeasurementInProgress = false;
                        // Clearing this list resets the EZTouch group size to zero until the
                        // caller fills it again.
                        CurrentlyConnectedDevices.Clear();
                    } catch (Exception ex) {
                        Logger.Log("measurement timer", LogType.Error, ex);
                    }


                }
            }

            // For if a measurement was not retrived and the timer ran out
            if (deviceList != "") {
                // Removes the trailing ", ", turning "Left, Right, " into "Left, Right".
                deviceList = deviceList.Substring(0, deviceList.Length - 2);
                var currentDevices = latestConnectedDevices.Where(t => t.SessionActive);
                // Becomes true only if every active device is in EZTouch USB mode. An empty active
                // list leaves it false, so the warning is shown.
                var allInEZTouchMode = false;
                foreach (EZSimpleDevice x in currentDevices) {
                    if (x.Mode == DeviceMode.EZTouchUSBMode) {
                        allInEZTouchMode = true;
                    } else {
                        allInEZTouchMode = false;
                        break;
                    }

                }
                // The message box is shown through the UI dispatcher because this handler runs on
                // a timer thread.
                if (allInEZTouchMode == false) {

                    Application.Current.Dispatcher.Invoke(() => {
                        DXMessageBox.Show("A measurement wasn't received from " + deviceList +
                                          ". Please take another measurement with all devices.",
                            "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    });
                }

            }


        }
        /// <summary>
        /// This hands the EZTouch group collected so far to measurementTimer. A new current
        /// measurement takes the group's readings, and PendingEZTouchMeasurement restarts empty for
        /// the next group.
        /// </summary>
        private void EZTouchHandoverTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // MeasurementAddedFromDevice is called under this lock too, so no reading joins
            // PendingEZTouchMeasurement mid-handover.
            lock (MeasurementLocker) {
                ezTouchHandoverInProgress = true;
                // The new object gets its own Id, which each pending reading takes as its
                // CompleteMeasurementId before it is moved over.
                currentCompleteMeasurement = new CompleteMeasurement(true);
                Console.WriteLine("m added");
                foreach (Measurement m in PendingEZTouchMeasurement.Measurements) {
                    m.CompleteMeasurementId = currentCompleteMeasurement.Id;
                    currentCompleteMeasurement.Measurements.Add(m);
                }
                PendingEZTouchMeasurement = new CompleteMeasurement();

                ezTouchHandoverInProgress = false;
                // Must stop itself because AutoReset is true. Otherwise it would fire again every
                // 10 s and replace the current measurement with an empty group.
                ezTouchHandoverTimer.Stop();

                // measurementTimer then closes the handed-over group after its own interval,
                // through MeasurementTimerComplete.
                measurementTimer.Start();
            }
        }

        /// <summary>
        /// Receives each collection change from a device feed. Only Add actions with items are
        /// handled. In manual mode readings go straight into the current complete measurement,
        /// which closes early on a repeated device or when the count matches. In EZTouch USB mode
        /// readings go to PendingEZTouchMeasurement and are handed over as a group.
        /// </summary>
        public void MeasurementAddedFromDevice(
            object sender,
            NotifyCollectionChangedEventArgs e,
            IEnumerable<EZSimpleDevice> connectedDevices) {
            // Stored before any other check, so the timer handler sees the latest device list even
            // if this call adds nothing.
            latestConnectedDevices = connectedDevices;
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0) {

                // The first reading of a group creates the complete measurement. In manual mode it
                // also starts the timeout window. In EZTouch mode no timer starts here, and this
                // object is replaced when the pending group is handed over.
                if (currentCompleteMeasurement == null) {

                    currentCompleteMeasurement = new CompleteMeasurement(true);


                    if (!connectedDevices.Any(x => x.Mode == DeviceMode.EZTouchUSBMode)) {

                        measurementTimer.Start();
                    }
                    Console.WriteLine("cm started " + DateTime.Now);
                }

                foreach (Measurement measurement in e.NewItems.Cast<Measurement>()) {

                    // A reading with no device ends the whole call, so readings after it in the
                    // same batch are skipped.
                    if (measurement.Device == null) return;

                    // Readings with no location of their own take their device's location.
                    if (measurement.Location == null) {
                        measurement.Location = measurement.Device.Location;
                    }
                    // Stores only the date part, as a short date string in the current culture, on
                    // the location.
                    measurement.Location.TimeStamp = measurement.TimeStamp.ToShortDateString();


                    //if not in EZTouch mode - manual mode
                    if (!connectedDevices.Any(x => x.Mode == DeviceMode.EZTouchUSBMode)) {

                        // Duplicate measurement from device, prevent
                        // Happens when multiple EZ5s are connected
                        // and one of them does not work properly
                        if (measurement.Device.Type != DeviceType.EZDuoEnergy &&
                            measurement.Device.Mode != DeviceMode.EZTorque2400Duo &&
                            currentCompleteMeasurement.Measurements.FirstOrDefault(
                                m => m.Device.Name == measurement.Device.Name) != null) {
                            // Another reading from a device already in the group means a new round
                            // has started. The current group is closed as it is, without the
                            // location fields or graphs of a normal close, and a fresh group with
                            // a restarted timeout takes this reading.
                            measurementTimer.Stop();

                            CompleteMeasurements.Add(currentCompleteMeasurement);
                            LastCompleteMeasurementId = currentCompleteMeasurement.Id;
                            currentCompleteMeasurement = null;
                            currentCompleteMeasurement = new CompleteMeasurement(true);

                            measurementTimer.Start();
                            Console.WriteLine("duplicate");
                        }
                        

                        Console.WriteLine("m added");
                        measurement.CompleteMeasurementId = currentCompleteMeasurement.Id;
                        currentCompleteMeasurement.Measurements.Add(measurement);

                        // Expected readings per round: 1 for each connected device, and 3 for an
                        // EZEnergy device in EZTorque2400Duo mode. For example, two single devices
                        // plus one such EZEnergy device gives 5.
                        var devicecount = 0.0;

                        foreach (EZSimpleDevice x in latestConnectedDevices) {
                            if (x.Type == DeviceType.EZEnergy && x.Mode == DeviceMode.EZTorque2400Duo) {
                                devicecount += 3.0;
                            } else {
                                devicecount += 1;
                            }
                        }
                        // Closes on an exact match only. If the sum ever passes devicecount, this
                        // path no longer fires and measurementTimer closes the group instead.
                        if (currentCompleteMeasurement.GetNumberOfPressureMeasurements() +
                            currentCompleteMeasurement.GetNumberOfEnergyMeasurements() +
                            currentCompleteMeasurement.GetNumberOfSpeedMeasurements() ==
                            devicecount) {
                                             

                            measurementTimer.Stop();

                            // Same close steps as the timer handler, except that downloads are not
                            // raised and CurrentlyConnectedDevices is not cleared.
                            currentCompleteMeasurement.Location =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Name;
                            currentCompleteMeasurement.Vin =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Vehicle.Vin;
                            currentCompleteMeasurement.Description =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Vehicle.Description;
                            currentCompleteMeasurement.Vehicle =
                                currentCompleteMeasurement.Measurements.FirstOrDefault().Location.Vehicle.Name;

                            // Add CompleteMeasurement to CollectionViewSource of datagrid.ItemSource
                            CompleteMeasurements.Add(currentCompleteMeasurement);
                            AddMeasurementsToGraphs(currentCompleteMeasurement.Measurements.ToList());
                            LastCompleteMeasurementId = currentCompleteMeasurement.Id;
                            currentCompleteMeasurement = null;
                                                        
                            OnPropertyChanged("UpdateDatabase");
                            MeasurementInProgress = false;
                        }
                    } else {


                        //if yes in EZTouch mode
                        PendingEZTouchMeasurement.Measurements.Add(measurement);

                        // In EZTouch mode, readings collect in PendingEZTouchMeasurement until there
                        // is one for each entry in CurrentlyConnectedDevices. The group then becomes the
                        // current measurement, and the next tick of measurementTimer closes it.
                        // The EZTouch handover timer is stopped so its own handover does not replace
                        // the current measurement.
                        if (PendingEZTouchMeasurement.Measurements.Count == CurrentlyConnectedDevices.Count) {//if all the measurements are there

                            // The pending object itself becomes the current measurement, so its Id
                            // is the one used when it is closed.
                            currentCompleteMeasurement = PendingEZTouchMeasurement;

                            Console.WriteLine("m added");
                            // Only the reading that completed the group is stamped with the
                            // group's Id here.
                            measurement.CompleteMeasurementId = currentCompleteMeasurement.Id;

                            PendingEZTouchMeasurement = new CompleteMeasurement();

                            ezTouchHandoverInProgress = false;
                            ezTouchHandoverTimer.Stop();

                            measurementTimer.Start();

                        }
                    }

                }

            }
        }

        /// <summary>
        /// Runs the averaging on a thread-pool thread. The caller awaits it instead of blocking.
        /// </summary>
        public Task CalcEnergyAngleAverageCurveAsync() {
            return Task.Run(() => {
                CalcEnergyAngleAverageCurve();

            });
        }
        /// <summary>
        /// Smooths the angle-based force and speed curves into the two angle average lists. Because
        /// GraphCurves stores the angle in Time, sorting by Time here sorts by angle.
        /// </summary>
        public void CalcEnergyAngleAverageCurve() {

            int movingaveragesize = App.SessionSettings.MovingAverageForceSpeed;

            CurrentForceAngleAverageGraphData.Clear();
            CurrentSpeedAngleAverageGraphData.Clear();

            // Force and speed points are averaged separately, each in its own order.
            var torquelist = CurrentAngleGraphData.Where(c => c.Type == CurveType.Force).OrderBy(c => c.Time).ToList();
            var speedlist = CurrentAngleGraphData.Where(c => c.Type == CurveType.Speed).OrderBy(c => c.Time).ToList();
    

            // Each output point averages the window from i to i+n-1 and from i down to i-n+1, so
            // point i is counted twice. With n = 3, values [2,4,6,8] and i = 1, the samples are
            // 4,6,8,4,2 and the average is 4.8.
            for (int i = 0; i < torquelist.Count(); i++) {

                List<double> datafortorqueaverage = new List<double>();

                // Near the end of the list the forward part shrinks, and near the start the
                // backward part shrinks.
                for (int j = 0; j < movingaveragesize; j++) {
                    if (i + j < torquelist.Count()) {
                        var currentvaluecurvedata = torquelist.ElementAtOrDefault(i + j);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }

                for (int k = 0; k < movingaveragesize; k++) {
                    if (i - k >= 0) {
                        var currentvaluecurvedata = torquelist.ElementAtOrDefault(i - k);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }
                // MovingAverageForceSpeed must be at least 1. With 0 the sample list is empty and
                // Average throws InvalidOperationException. The output keeps the source point's
                // time, device and type, with Guid.Empty as its id.
                CurrentForceAngleAverageGraphData.Add(new CurveData(Guid.Empty, datafortorqueaverage.Average(), torquelist[i].Time, torquelist[i].DeviceName, torquelist[i].Type));
            }

            // Same window rule applied to the speed points.
            for (int i = 0; i < speedlist.Count(); i++) {

                List<double> datafortorqueaverage = new List<double>();

                for (int j = 0; j < movingaveragesize; j++) {
                    if (i + j < speedlist.Count()) {
                        var currentvaluecurvedata = speedlist.ElementAtOrDefault(i + j);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }

                for (int k = 0; k < movingaveragesize; k++) {
                    if (i - k >= 0) {
                        var currentvaluecurvedata = speedlist.ElementAtOrDefault(i - k);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }
                CurrentSpeedAngleAverageGraphData.Add(new CurveData(Guid.Empty, datafortorqueaverage.Average(), speedlist[i].Time, speedlist[i].DeviceName, speedlist[i].Type));

            }
        }
        /// <summary>
        /// Thread-pool wrapper for the time-based averaging.
        /// </summary>
        public Task CalcEnergyAverageCurveAsync() {
            return Task.Run(() => {
                CalcEnergyAverageCurve();

            });
        }
        /// <summary>
        /// Same moving average as CalcEnergyAngleAverageCurve, but over
        /// CurrentForceAndSpeedGraphData ordered by real time. The results go into
        /// CurrentForceAverageGraphData and CurrentSpeedAverageGraphData.
        /// </summary>
        public void CalcEnergyAverageCurve() {

            int movingaveragesize = App.SessionSettings.MovingAverageForceSpeed;

            CurrentForceAverageGraphData.Clear();
            CurrentSpeedAverageGraphData.Clear();

            var torquelist = CurrentForceAndSpeedGraphData.Where(c => c.Type == CurveType.Force).OrderBy(c => c.Time).ToList();
            var speedlist = CurrentForceAndSpeedGraphData.Where(c => c.Type == CurveType.Speed).OrderBy(c => c.Time).ToList();
            for (int i = 0; i < torquelist.Count(); i++) {

                List<double> datafortorqueaverage = new List<double>();

                for (int j = 0; j < movingaveragesize; j++) {
                    if (i + j < torquelist.Count()) {
                        var currentvaluecurvedata = torquelist.ElementAtOrDefault(i + j);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }

                for (int k = 0; k < movingaveragesize; k++) {
                    if (i - k >= 0) {
                        var currentvaluecurvedata = torquelist.ElementAtOrDefault(i - k);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }
                CurrentForceAverageGraphData.Add(new CurveData(Guid.Empty, datafortorqueaverage.Average(), torquelist[i].Time, torquelist[i].DeviceName, torquelist[i].Type));
            }

            for (int i = 0; i < speedlist.Count(); i++) {

                List<double> datafortorqueaverage = new List<double>();

                for (int j = 0; j < movingaveragesize; j++) {
                    if (i + j < speedlist.Count()) {
                        var currentvaluecurvedata = speedlist.ElementAtOrDefault(i + j);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }

                for (int k = 0; k < movingaveragesize; k++) {
                    if (i - k >= 0) {
                        var currentvaluecurvedata = speedlist.ElementAtOrDefault(i - k);
                        if (currentvaluecurvedata != null) {
                            datafortorqueaverage.Add(currentvaluecurvedata.RawValue);
                        }
                    }
                }
                CurrentSpeedAverageGraphData.Add(new CurveData(Guid.Empty, datafortorqueaverage.Average(), speedlist[i].Time, speedlist[i].DeviceName, speedlist[i].Type));

            }
        }

        /// <summary>
        /// Rebuilds every curve for one complete measurement. The pressure curve requires pressure
        /// readings and ShowCurve. Force and speed curves and their averages follow if it has
        /// energy, force, speed or angle readings. Angle curves are derived from accumulated speed.
        /// Guid.Empty only clears the pressure, force/speed and average lists.
        /// </summary>
        public void GraphCurves(Guid id) {
            //Clear current graph and force and speed
            CurrentEZPressureGraphData.Clear();
            CurrentForceAndSpeedGraphData.Clear();

            CurrentSpeedAverageGraphData.Clear();
            CurrentForceAverageGraphData.Clear();

            if (id != Guid.Empty) {
                //Get the complete measurement and measurements

                var cm = CompleteMeasurements.FirstOrDefault(m => m.Id == id);
                // The measurement is looked up only in the loaded Local collection. A measurement
                // without curve data draws nothing new, though the averaging below still runs.
                if (cm != null && cm.CurveData != null) {

                    Console.WriteLine("graphing");

                    // Assigns a new list rather than filling the cleared one, so holders of the
                    // old instance do not see the new points.
                    if (cm.GetNumberOfPressureMeasurements() > 0 && cm.ShowCurve == true) {
                        CurrentEZPressureGraphData = cm.CurveData.Where(d => d.Type == CurveType.Pressure).ToList();
                    }


                    // CalcEnergyAverageCurve must run after this assignment, because it reads
                    // CurrentForceAndSpeedGraphData.
                    if (cm.GetNumberOfEnergyMeasurements() > 0 || cm.Measurements.Any(m => m.Type == MeasurementType.Force) || cm.Measurements.Any(m => m.Type == MeasurementType.Speed) || cm.Measurements.Any(m => m.Type == MeasurementType.Angle)) {
                        CurrentForceAndSpeedGraphData = cm.CurveData.Where(d => d.Type == CurveType.Speed || d.Type == CurveType.Force).ToList();
                        CalcEnergyAverageCurve();
                    }



                    double radius = 0;
                    double convertedradius = 0;
                    double pollingrate = 0.00250;
                    double pi = Math.PI;
                    double oneeighty = 180;
                    double top = 0;
                    double bottom = 0;
                    double theta = 0;
                    // Both angle collections are cleared only when a measurement was found, so a
                    // missing id leaves the previous angle data in place.
                    CurrentEnergyAngleThetaVlaues.Clear();

                    CurrentAngleGraphData.Clear();
                    var AngleList = new List<CurveData>();
                    double speedSum = 0;

                    // This block runs on the UI thread. Invoke is synchronous, so AngleList and
                    // speedSum are filled before the loops below read them.
                    Application.Current.Dispatcher.Invoke(() => {
                        // Speed samples are accumulated in time order. Each angle depends on every
                        // earlier sample, so the order matters.
                        foreach (CurveData ele in cm.CurveData.Where(x => x.Type == CurveType.Speed).OrderBy(m => m.Time)) {

                            double currentelevalue = ele.RawValue;
                            speedSum += currentelevalue;

                            radius = App.SessionSettings.EzEnergyRaBase;

                            // theta = (speedSum × 0.0025) / (radius × 1000) × 180/π. With radius
                            // 0.5 and two samples of 1000, the first angle is 2.5/500 × 57.296 ≈
                            // 0.286 and the second ≈ 0.573.
                            convertedradius = radius * 1000;
                            top = speedSum * pollingrate;
                            bottom = convertedradius;

                            // These are doubles, so a radius of 0 gives infinity, or NaN while the
                            // sum is 0, rather than an exception.
                            theta = (top / bottom) * (oneeighty / pi);
                            AngleList.Add(new CurveData(ele.Id, theta, ele.Time, ele.DeviceName, ele.Type));
                        }
                    });
                    // Sorted by time to line up with AngleList, which was also built in time
                    // order.
                    List<CurveData> SpeedData = cm.CurveData.Where(x => x.Type == CurveType.Speed).ToList();
                    List<CurveData> ForceData = cm.CurveData.Where(x => x.Type == CurveType.Force).ToList();
                    SpeedData = SpeedData.OrderBy(cd => cd.Time).ToList();
                    ForceData = ForceData.OrderBy(cd => cd.Time).ToList();
                    AngleList = AngleList.OrderBy(cd => cd.Time).ToList();


                    // Points are paired by position, not by time: speed and force point x both
                    // take AngleList[x]. The angle is placed in the Time slot, so angle graphs use
                    // it as the x value. Force points beyond the speed curve's length have no
                    // angle and are left out.
                    for (int x = 0; x < SpeedData.Count(); x++) {

                        // AngleList was built from exactly the same speed points, so it has one
                        // entry per SpeedData index and AngleList[x] is always in range.
                        CurrentAngleGraphData.Add(new CurveData(SpeedData[x].CompleteMeasurementId, SpeedData[x].RawValue, AngleList[x].RawValue, SpeedData[x].DeviceName, SpeedData[x].Type));
                    }
                    // The extra bound stops indexing past AngleList when there are more force
                    // points than speed points.
                    for (int x = 0; x < ForceData.Count() && x < AngleList.Count; x++) {

                        CurrentAngleGraphData.Add(new CurveData(ForceData[x].CompleteMeasurementId, ForceData[x].RawValue, AngleList[x].RawValue, ForceData[x].DeviceName, ForceData[x].Type));
                    }

                }
                // Runs for every non-empty id, after the angle data has been rebuilt, so the angle
                // averages match the new curves.
                CalcEnergyAngleAverageCurve();

                // Blocks the calling thread for 2 s. When called through GraphCurvesAsync, the
                // returned Task completes at least 2 s after the curves are built.
                Thread.Sleep(2000);
                Console.WriteLine("Got values");
            }
        }
        /// <summary>
        /// Runs GraphCurves on a thread-pool thread. Its inner Dispatcher.Invoke still needs the UI
        /// thread to be free.
        /// </summary>
        public Task GraphCurvesAsync(Guid id) {
            return Task.Run(() => {
                GraphCurves(id);

            });
        }

        /// <summary>
        /// Affects only rows in FilteredMeasurements, not hidden complete measurements.
        /// </summary>
        public void SelectAllMeasurements() {
            foreach (CompleteMeasurement completeMeasurement in FilteredMeasurements) {
                completeMeasurement.IsSelected = true;
            }
        }

        public void DeselectAllMeasurements() {
            foreach (CompleteMeasurement completeMeasurement in FilteredMeasurements) {
                completeMeasurement.IsSelected = false;
            }
        }

        /// <summary>
        /// Flips each visible row, so with rows A(selected) and B, A ends unselected and B
        /// selected.
        /// </summary>
        public void InvertSelectedMeasuremetns() {
            foreach (CompleteMeasurement completeMeasurement in FilteredMeasurements) {
                if (completeMeasurement.IsSelected) {
                    completeMeasurement.IsSelected = false;
                }
                else {
                    completeMeasurement.IsSelected = true;
                }
            }
        }


        #endregion Public Methods

        #region Public Events

        /// <summary>
        /// Raised from MeasurementTimerComplete through the dispatcher, so subscribers run on the
        /// UI thread.
        /// </summary>
        public event EventHandler<EventArgs> DownloadData;
        public void OnDownloadData(object sender, EventArgs e) {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<EventArgs> handler = DownloadData;
            if (handler != null) {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raised the same way as DownloadData, when DownloadStopAndDownload is set and
        /// DownloadLastData is not.
        /// </summary>
        public event EventHandler<EventArgs> StopAndDownloadData;
        public void OnStopAndDownloadData(object sender, EventArgs e) {
            EventHandler<EventArgs> handler = StopAndDownloadData;
            if (handler != null) {
                handler(sender, e);
            }
        }

        #endregion Public Events
    }
}
