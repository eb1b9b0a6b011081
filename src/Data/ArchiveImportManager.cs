using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using Audit.Data.Events;
using Audit.Data.importholders;
using Audit.Data.ViewModels;
using EZMetrology;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;

namespace Audit.Data
{
    /// <summary>
    /// The reverse of ArchiveExportManager. StartImport reads the five CSV files of an archive
    /// and adds to the database the vehicles, locations, complete measurements, measurements and
    /// curve data whose Id it does not hold yet, in one save at the end, so a failed or cancelled
    /// import adds nothing. Rows become values through the import holders; the enum names the
    /// export wrote are read back by name first and fall back to the holder's reading.
    /// </summary>
    public class ArchiveImportManager
    {
        public event EventHandler<ImportChangedEvent> ProgressChanged;

        public bool SuccessfullImport;

        public void StartImport(string zipPath, MainViewModel mainViewModel)
        {
            SuccessfullImport = false;
            try
            {
                List<VehicleHolder> vehicles;
                List<LocationHolder> locations;
                List<CompleteMeasurementHolder> completeMeasurements;
                List<MeasurementHolder> measurements;
                List<CurveDataHolder> curveData;
                using (var zip = ZipFile.OpenRead(zipPath))
                {
                    if (!Step(mainViewModel, "Reading vehicles"))
                        return;
                    vehicles = ReadRows(zip, "Vehicles.csv").Select(f => new VehicleHolder(f[0], f[1], f[2], f[3], f[4], f[5], f[6])).ToList();
                    if (!Step(mainViewModel, "Reading locations"))
                        return;
                    locations = ReadRows(zip, "Locations.csv").Select(f =>
                    {
                        var holder = new LocationHolder(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8]);
                        holder.Door = ByName(f[6], holder.Door);
                        return holder;
                    }).ToList();
                    if (!Step(mainViewModel, "Reading complete measurements"))
                        return;
                    completeMeasurements = ReadRows(zip, "CompleteMeasurements.csv").Select(f => new CompleteMeasurementHolder(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7])).ToList();
                    if (!Step(mainViewModel, "Reading measurements"))
                        return;
                    measurements = ReadRows(zip, "Measurements.csv").Select(f =>
                    {
                        var holder = new MeasurementHolder(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10], f[11], f[12], f[13], f[14], f[15], f[16]);
                        holder.Eval = ByName(f[5], holder.Eval);
                        holder.EZDeviceType = ByName(f[11], holder.EZDeviceType);
                        return holder;
                    }).ToList();
                    if (!Step(mainViewModel, "Reading curve data"))
                        return;
                    curveData = ReadRows(zip, "CurveData.csv").Select(f => new CurveDataHolder(f[0], f[1], f[2], f[3], f[4], f[5])).ToList();
                }
                if (!Step(mainViewModel, "Saving imported data"))
                    return;
                // The context and its Local collections belong to the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (MainViewModel.DatabaseLock)
                    {
                        AddNew(mainViewModel.DataContext, vehicles, locations, completeMeasurements, measurements, curveData);
                    }
                });
                SuccessfullImport = true;
            }
            catch (Exception e)
            {
                Logger.Log("archive import", LogType.Error, e);
            }
        }

        private static void AddNew(AuditDataContext db, List<VehicleHolder> vehicles, List<LocationHolder> locations,
            List<CompleteMeasurementHolder> completeMeasurements, List<MeasurementHolder> measurements, List<CurveDataHolder> curveData)
        {
            var vehicleById = db.Vehicles.ToDictionary(v => v.Id);
            foreach (var vh in vehicles.Where(v => !vehicleById.ContainsKey(v.ID)))
            {
                vehicleById[vh.ID] = db.Vehicles.Add(new Vehicle(vh.Name, vh.Vin, vh.Description) { Id = vh.ID, IsActive = vh.IsActive, Age = vh.Age, DateCreated = vh.DateCreated });
            }
            // A location whose vehicle is neither stored nor in the archive is left out.
            var locationById = db.Locations.ToDictionary(l => l.Id);
            foreach (var lh in locations.Where(l => !locationById.ContainsKey(l.ID) && vehicleById.ContainsKey(l.Vehicle_id)))
            {
                locationById[lh.ID] = db.Locations.Add(new Location(lh.Name, vehicleById[lh.Vehicle_id], lh.Door)
                {
                    Id = lh.ID,
                    IsViewed = lh.IsViewed,
                    IsActive = lh.IsActive,
                    LowestClosedSpeed = lh.LowestClosedSpeed,
                    LowestClosedEnergy = lh.LowestClosedEnergy,
                    KineticGapEnergy = lh.KinecticGapEnergy
                });
            }
            // An archive may list a complete measurement more than once; HashSet.Add keeps the
            // first row of each Id that is not stored yet.
            var completeMeasurementIds = new HashSet<Guid>(db.CompleteMeasurements.Select(c => c.Id));
            db.CompleteMeasurements.AddRange(completeMeasurements.Where(c => completeMeasurementIds.Add(c.ID)).Select(c => new CompleteMeasurement
            {
                Id = c.ID,
                HasCurveData = c.HasCurve,
                ShowCurve = c.ShowCurve,
                Vin = c.Vin,
                Description = c.Description,
                Location = c.Location,
                Vehicle = c.Vehicle,
                TimeStamp = c.TimeStamp
            }).ToList());
            var measurementIds = new HashSet<Guid>(db.Measurements.Select(m => m.Id));
            db.Measurements.AddRange(measurements.Where(m => measurementIds.Add(m.ID)).Select(m => new Measurement
            {
                Id = m.ID,
                CompleteMeasurementId = m.CompleteMeasurementID,
                TimeStamp = m.Timestamp,
                RawValue = m.RawValue,
                RawAverageValue = m.RawAverage,
                Eval = m.Eval,
                Type = m.Type,
                IsClosed = m.IsClosed,
                IsLowestClosed = m.IsLowestClosed,
                IsAssumedClosed = m.IsAssumedClosed,
                EZDevice_Serial = m.EZDeviceSerial,
                EZDevice_Type = m.EZDeviceType,
                RawHighestUnclosedValue = m.RawHighestUnclosed,
                RawLowestClosedValue = m.RawLowestClosed,
                Location = locationById.TryGetValue(m.LocationId, out var location) ? location : null
            }).ToList());
            var curveDataIds = new HashSet<Guid>(db.CurveData.Select(c => c.Id));
            db.CurveData.AddRange(curveData.Where(c => curveDataIds.Add(c.ID)).Select(c => new CurveData
            {
                Id = c.ID,
                CompleteMeasurementId = c.CMID,
                RawValue = c.RawValue,
                Time = c.Time,
                DeviceName = c.DeviceName,
                Type = c.Type
            }).ToList());
            db.SaveChanges();
        }

        /// <summary>
        /// Reports the next step and tells whether to go on: false once the import is cancelled.
        /// </summary>
        private bool Step(MainViewModel mainViewModel, string text)
        {
            ProgressChanged?.Invoke(this, new ImportChangedEvent(text));
            return !mainViewModel.CancelImport;
        }

        /// <summary>
        /// The rows of one CSV file of the archive, split at the commas, without the header and
        /// empty lines. A field that starts with a quote, as ArchiveExportManager.CsvField writes
        /// it, runs to its closing quote and may hold commas, line breaks and doubled quotes.
        /// </summary>
        private static List<string[]> ReadRows(ZipArchive zip, string name)
        {
            using (var reader = new StreamReader(zip.GetEntry(name).Open()))
            {
                string text = reader.ReadToEnd() + "\n";
                var rows = new List<string[]>();
                var fields = new List<string>();
                var field = new StringBuilder();
                bool quoted = false;
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else if (c == '"' && (quoted || field.Length == 0))
                        quoted = !quoted;
                    else if (quoted || (c != ',' && c != '\r' && c != '\n'))
                        field.Append(c);
                    else
                    {
                        fields.Add(field.ToString());
                        field.Clear();
                        if (c == ',')
                            continue;
                        if (fields.Count > 1 || fields[0] != "")
                            rows.Add(fields.ToArray());
                        fields.Clear();
                    }
                }
                return rows.Skip(1).ToList();
            }
        }

        private static T ByName<T>(string text, T holderValue) where T : struct
        {
            return Enum.TryParse(text, out T value) ? value : holderValue;
        }
    }
}
