/*
 * Imports rows from an external database into the application's data context, adding only the
 * records the context doesn't already hold. The constructor does all the work: it opens the
 * connection and runs five stages in a fixed order, which are vehicles, locations, complete
 * measurements, measurements and curve data. Each stage reads rows as strings into holder objects,
 * turns the holders into data models kept in a private list, and then adds each model missing from
 * the context, saving after every add. Later stages link to models made by earlier ones, so the
 * order of the stages can't change.
 */
namespace Audit.Data
{
    using Audit.Data.importholders;
    using Audit.Data.ViewModels;
    using EZMetrology.EZAnything.Data;
    using EZMetrology.EZAnything.Data.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Linq;
    using System.Windows;

    public class DBConversion
    {
        /// <summary>
        /// Models converted by each stage. Each Create method clears its own list first. Later
        /// stages search these lists, not the context, when they link related rows.
        /// </summary>
        private List<Vehicle> ImportedVehicles = new List<Vehicle>();
        private List<Location> ImportedLocations = new List<Location>();
        private List<CompleteMeasurement> ImportedCM = new List<CompleteMeasurement>();
        private List<Measurement> ImportedMeasurements = new List<Measurement>();
        private List<CurveData> ImportedCD = new List<CurveData>();
        /// <summary>
        /// The source connection, opened once in the constructor and shared by every reader. Each
        /// reader is disposed when its method or block ends, so this class never has two readers
        /// open at once.
        /// </summary>
        private DbConnection con;
        /// <summary>
        /// The target context, taken from the view model. Imported models are added to it and saved
        /// there.
        /// </summary>
        private AuditDataContext DataContext;

        public DBConversion(DbConnection connection, MainViewModel mvm)
        {
            this.DataContext = mvm.DataContext;
            this.con = connection;
            this.con.Open();
            string sqlCM = "Select * from CompleteMeasurements";
            string sqlM = "Select * from Measurements";
            string sqlCD = "Select * from CurveDatas";
            string sqlLoc = "Select * from Locations";
            string sqlVeh = "Select * from Vehicles";
            // The order matters. ConvertToLocations looks up ImportedVehicles,
            // ConvertToMeasurements looks up ImportedLocations, and ConvertToCurveData attaches
            // items to ImportedCM. Each list must therefore be filled before the stage that reads
            // it.
            this.CreateVehicles(sqlVeh);
            this.CreateLocations(sqlLoc);
            this.CreateCompMeases(sqlCM);
            this.CreateMeasurements(sqlM);
            this.CreateCurveDatas(sqlCD);
        }

        /// <summary>
        /// Runs the vehicle stage: read the rows, convert them, then add each imported vehicle the
        /// context lacks.
        /// </summary>
        private void CreateVehicles(string sql)
        {
            List<VehicleHolder> ImportedVehiclesHolder = new List<VehicleHolder>();
            this.ImportedVehicles.Clear();
            this.CreateSqlVeh(sql, this.con, ref ImportedVehiclesHolder);
            this.ConvertToVehicles(ImportedVehiclesHolder);
            List<Vehicle> exisitingVehicles = new List<Vehicle>();
            // A snapshot of the context's vehicles, taken before any add. Contains uses Vehicle's
            // equality, so whether a re-imported row counts as already present depends on how
            // Vehicle compares.
            exisitingVehicles.AddRange(this.DataContext.Vehicles);
            foreach (Vehicle item in this.ImportedVehicles)
            {
                if (!exisitingVehicles.Contains(item))
                {
                    DataContext.Vehicles.Add(item);
                    // Saving inside the loop commits each vehicle on its own. If a later save
                    // throws, the vehicles saved before it stay stored.
                    DataContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Reads every row of the query into a VehicleHolder and keeps every value as a string.
        /// </summary>
        private void CreateSqlVeh(string sql, DbConnection con, ref List<VehicleHolder> ImportedVehiclesHolder)
        {
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            using DbDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                // These defaults stand when a column can't be read. The Id default is a fresh
                // GUID, so each row still gets a distinct key. DateCreated defaults to the current
                // time.
                string ID = Guid.NewGuid().ToString();
                string Name = "";
                string Vin = "";
                string Description = "";
                string IsActive = false.ToString();
                string DateCreated = DateTime.Now.ToString();
                string Age = 0.ToString();

                // Each column is read in its own try. A missing column or a failed read leaves
                // only that field at its default, and the row is still kept. A database null comes
                // back as an empty string from DBNull.ToString.
                try
                {
                    ID = rdr["Id"].ToString();
                }
                catch { }
                try
                {
                    Name = rdr["Name"].ToString();
                }
                catch { }
                try
                {
                    Vin = rdr["Vin"].ToString();
                }
                catch { }
                try
                {
                    Description = rdr["Description"].ToString();
                }
                catch { }
                try
                {
                    IsActive = rdr["IsActive"].ToString();
                }
                catch { }
                try
                {
                    DateCreated = rdr["DateCreated"].ToString();
                }
                catch { }
                try
                {
                    Age = rdr["Age"].ToString();
                }
                catch { }
                // One holder per source row, with no filtering at this step.
                ImportedVehiclesHolder.Add(new VehicleHolder(ID, Name, Vin, Description, IsActive, DateCreated, Age));
            }
        }

        /// <summary>
        /// Builds Vehicle models from the holders. Name, VIN and description go to the constructor,
        /// and the remaining values are copied as the holder has them.
        /// </summary>
        private void ConvertToVehicles(List<VehicleHolder> ImportedVehiclesHolder)
        {
            foreach (VehicleHolder vh in ImportedVehiclesHolder)
            {
                EZMetrology.EZAnything.Data.Models.Vehicle Veh = new Vehicle(vh.Name, vh.Vin, vh.Description);
                Veh.Id = vh.ID;
                Veh.IsActive = vh.IsActive;
                Veh.Age = vh.Age;
                Veh.DateCreated = vh.DateCreated;
                this.ImportedVehicles.Add(Veh);
            }
        }

        /// <summary>
        /// The location stage uses the same read, convert and add pattern. It must run after
        /// CreateVehicles, because conversion links each location to an imported vehicle.
        /// </summary>
        private void CreateLocations(string sql)
        {
            List<LocationHolder> ImportedLocationsHolder = new List<LocationHolder>();
            this.ImportedLocations.Clear();
            this.CreateSqlLoc(sql, this.con, ref ImportedLocationsHolder);
            this.ConvertToLocations(ImportedLocationsHolder);

            List<Location> exisitingLocations = new List<Location>();
            exisitingLocations.AddRange(this.DataContext.Locations);
            foreach (Location item in this.ImportedLocations)
            {
                if (!exisitingLocations.Contains(item))
                {
                    DataContext.Locations.Add(item);
                    // As with vehicles, each new location is saved on its own as it is added.
                    DataContext.SaveChanges();
                }
            }
        }

        private void CreateSqlLoc(string sql, DbConnection con, ref List<LocationHolder> ImportedLocationsHolder)
        {
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            using DbDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                string ID = Guid.NewGuid().ToString();
                string Name = "";
                string IsViewed = false.ToString();
                string IsActive = false.ToString();
                string LowestClosedSpeed = 0.ToString();
                string LowestClosedEnergy = 0.ToString();
                string Door = "";
                string KinecticGapEnergy = 0.ToString();
                // Vehicle_id is the value ConvertToLocations uses to find the parent vehicle among
                // the imported ones.
                string Vehicle_id = new Guid().ToString();
                try
                {
                    ID = rdr["Id"].ToString();
                }
                catch { }
                try
                {
                    Name = rdr["Name"].ToString();
                }
                catch { }
                try
                {
                    IsViewed = rdr["IsViewed"].ToString();
                }
                catch { }
                try
                {
                    IsActive = rdr["IsActive"].ToString();
                }
                catch { }
                try
                {
                    LowestClosedSpeed = rdr["LowestClosedSpeed"].ToString();
                }
                catch { }
                try
                {
                    LowestClosedEnergy = rdr["LowestClosedEnergy"].ToString();
                }
                catch { }
                try
                {
                    Door = rdr["Door"].ToString();
                }
                catch { }
                try
                {
                    KinecticGapEnergy = rdr["KineticGapEnergy"].ToString();
                }
                catch { }
                try
                {
                    Vehicle_id = rdr["Vehicle_Id"].ToString();
                }
                catch { }
                ImportedLocationsHolder.Add(new LocationHolder(ID, Name, IsViewed, IsActive, LowestClosedSpeed, LowestClosedEnergy, Door, KinecticGapEnergy, Vehicle_id));
            }
        }

        /// <summary>
        /// Turns the holders into Location models, each linked to its vehicle.
        /// </summary>
        private void ConvertToLocations(List<LocationHolder> ImportedLocationsHolder)
        {
            foreach (LocationHolder lh in ImportedLocationsHolder)
            {
                // The parent is searched only among vehicles imported in this run, by exact string
                // match on Id, and the first match wins. A location whose Vehicle_id matches none
                // of them is dropped and never reaches the context. For example, a row with
                // Vehicle_Id "A" is imported only if some vehicle row had Id "A".
                Vehicle Veh = this.ImportedVehicles.Where(x => x.Id == lh.Vehicle_id).FirstOrDefault();
                if (Veh != null)
                {
                    Location Loc = new Location(lh.Name, Veh, lh.Door);
                    Loc.Id = lh.ID;
                    Loc.IsViewed = lh.IsViewed;
                    Loc.IsActive = lh.IsActive;
                    Loc.LowestClosedSpeed = lh.LowestClosedSpeed;
                    Loc.LowestClosedEnergy = lh.LowestClosedEnergy;
                    Loc.KineticGapEnergy = lh.KinecticGapEnergy;
                    this.ImportedLocations.Add(Loc);
                }
            }
        }

        /// <summary>
        /// The complete measurement stage. ConvertToCurveData later reads its ImportedCM list, so
        /// this stage must finish before CreateCurveDatas.
        /// </summary>
        private void CreateCompMeases(string sql)
        {
            List<CompleteMeasurementHolder> ImportedCMHolder = new List<CompleteMeasurementHolder>();
            this.ImportedCM.Clear();
            this.CreateSqlCompMeas(sql, this.con, ref ImportedCMHolder);
            this.ConvertToCM(ImportedCMHolder);


            List<CompleteMeasurement> exisitingCM = new List<CompleteMeasurement>();
            exisitingCM.AddRange(this.DataContext.CompleteMeasurements);
            foreach (CompleteMeasurement item in this.ImportedCM)
            {
                if (!exisitingCM.Contains(item))
                {
                    DataContext.CompleteMeasurements.Add(item);
                    DataContext.SaveChanges();
                }
            }
        }

        private void CreateSqlCompMeas(string sql, DbConnection con, ref List<CompleteMeasurementHolder> ImportedCMHolder)
        {
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            using DbDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                string ID = Guid.NewGuid().ToString();
                string HasCurve = false.ToString();
                string ShowCurve = false.ToString();
                string Vin = "";
                string Description = "";
                string Location = "";
                string Vehicle = "";
                // TimeStamp defaults to today's date at midnight, whereas the other readers
                // default to the current time.
                string TimeStamp = DateTime.Today.ToString();
                try
                {
                    ID = rdr["Id"].ToString();
                }
                catch { }
                try
                {
                    HasCurve = rdr["HasCurveData"].ToString();
                }
                catch { }
                try
                {
                    ShowCurve = rdr["ShowCurve"].ToString();
                }
                catch { }
                try
                {
                    Vin = rdr["Vin"].ToString();
                }
                catch { }
                try
                {
                    Description = rdr["Description"].ToString();
                }
                catch { }
                try
                {
                    Location = rdr["Location"].ToString();
                }
                catch { }
                try
                {
                    Vehicle = rdr["Vehicle"].ToString();
                }
                catch { }
                try
                {
                    TimeStamp = rdr["TimeStamp"].ToString();
                }
                catch { }
                // Holds the string values read for each row, including the text Location and
                // Vehicle columns.
                ImportedCMHolder.Add(new CompleteMeasurementHolder(ID, HasCurve, ShowCurve, Vin, Description, Location, Vehicle, TimeStamp));
            }
        }

        /// <summary>
        /// Copies each holder into a CompleteMeasurement without any lookup, so every row read is
        /// converted. Location and Vehicle get the text read from the source, not linked models.
        /// </summary>
        private void ConvertToCM(List<CompleteMeasurementHolder> ImportedCMHolder)
        {
            foreach (CompleteMeasurementHolder cmh in ImportedCMHolder)
            {
                CompleteMeasurement CM = new CompleteMeasurement();
                CM.Id = cmh.ID;
                CM.HasCurveData = cmh.HasCurve;
                CM.ShowCurve = cmh.ShowCurve;
                CM.Vin = cmh.Vin;
                CM.Description = cmh.Description;
                CM.Location = cmh.Location;
                CM.Vehicle = cmh.Vehicle;
                CM.TimeStamp = cmh.TimeStamp;
                this.ImportedCM.Add(CM);
            }
        }

        /// <summary>
        /// The measurement stage. Its conversion looks up ImportedLocations, so it runs after
        /// CreateLocations.
        /// </summary>
        private void CreateMeasurements(string sql)
        {
            List<MeasurementHolder> ImportedMeasurementHolder = new List<MeasurementHolder>();
            this.ImportedMeasurements.Clear();
            this.CreateSqlMeas(sql, this.con, ref ImportedMeasurementHolder);
            this.ConvertToMeasurements(ImportedMeasurementHolder);

            List<Measurement> exisitingM = new List<Measurement>();
            exisitingM.AddRange(this.DataContext.Measurements);
            foreach (Measurement item in this.ImportedMeasurements)
            {
                if (!exisitingM.Contains(item))
                {
                    DataContext.Measurements.Add(item);
                    DataContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Reads the measurements. It first loads the EZDevices table into a map, so rows without
        /// device fields can be filled in from their Device_Id.
        /// </summary>
        private void CreateSqlMeas(string sql, DbConnection con, ref List<MeasurementHolder> ImportedMeasurementHolder)
        {
            // Maps a device Id to a two-item list, where index 0 is Type and index 1 is
            // SerialNumber.
            Dictionary<string, List<string>> EzDevices = new Dictionary<string, List<string>>();
            // The whole device load sits in one try. If the table is absent, the map stays empty
            // and the fallback below is skipped. A duplicate Id makes Add throw, which keeps only
            // the entries read before it.
            try
            {
                DbCommand cmd2 = con.CreateCommand();
                cmd2.CommandText = "Select * from EZDevices";
                using DbDataReader rdr2 = cmd2.ExecuteReader();
                while (rdr2.Read())
                {
                    List<string> list = new List<string>();
                    string key = rdr2["Id"].ToString();
                    list.Add(rdr2["Type"].ToString());
                    list.Add(rdr2["SerialNumber"].ToString());
                    EzDevices.Add(key, list);
                }
            }
            catch (Exception) { }

            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            using DbDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                // The defaults here follow the same rule as the other readers: each one stays only
                // if its own column read fails.
                string ID = Guid.NewGuid().ToString();
                string CMID = new Guid().ToString();
                string Timestamp = DateTime.Now.ToString();
                string RawValue = 0.ToString();
                string RawAverage = 0.ToString();
                string Eval = 0.ToString();
                string Type = 0.ToString();
                string IsClosed = false.ToString();
                string IsLowestClosed = false.ToString();
                string IsAssumedClosed = false.ToString();
                string EZDeviceSerial = "";
                string EZDeviceType = "";
                string RawHighestUnclosed = 0.ToString();
                string RawLowestClosed = 0.ToString();
                string LocationId = new Guid().ToString();

                try
                {
                    ID = rdr["Id"].ToString();
                }
                catch { }
                try
                {
                    CMID = rdr["CompleteMeasurementId"].ToString();
                }
                catch { }
                try
                {
                    Timestamp = rdr["TimeStamp"].ToString();
                }
                catch { }
                try
                {
                    RawValue = rdr["RawValue"].ToString();
                }
                catch { }
                try
                {
                    RawAverage = rdr["RawAverageValue"].ToString();
                }
                catch { }
                try
                {
                    Eval = rdr["Eval"].ToString();
                }
                catch { }
                try
                {
                    Type = rdr["Type"].ToString();
                }
                catch { }
                try
                {
                    IsClosed = rdr["IsClosed"].ToString();
                }
                catch { }
                try
                {
                    IsLowestClosed = rdr["IsLowestClosed"].ToString();
                }
                catch { }
                try
                {
                    IsAssumedClosed = rdr["IsAssumedClosed"].ToString();
                }
                catch { }
                try
                {
                    EZDeviceSerial = rdr["EZDevice_Serial"].ToString();
                }
                catch { }
                try
                {
                    EZDeviceType = rdr["EZDevice_Type"].ToString();
                }
                catch { }
                try
                {
                    RawHighestUnclosed = rdr["RawHighestUnclosedValue"].ToString();
                }
                catch { }
                try
                {
                    RawLowestClosed = rdr["RawLowestClosedValue"].ToString();
                }
                catch { }
                try
                {
                    LocationId = rdr["Location_Id"].ToString();
                }
                catch { }
                // The fallback runs only when both device fields came back empty and the map has
                // entries. The row's Device_Id is compared with each key, and on a match the type
                // and serial are taken from the list. For example, Device_Id "7" mapped to
                // ["2","SN1"] gives type "2" and serial "SN1".
                if (EZDeviceSerial == "" && EZDeviceType == "" && EzDevices.Count > 0)
                {
                    // Any failure in here, such as a missing Device_Id column, leaves both device
                    // fields empty.
                    try
                    {
                        string Device_Id = rdr["Device_Id"].ToString();
                        for (int i = 0; i < EzDevices.Keys.Count; i++)
                        {
                            if (EzDevices.Keys.ElementAt(i) == Device_Id)
                            {
                                EZDeviceType = EzDevices[Device_Id].First();
                                EZDeviceSerial = EzDevices[Device_Id].Last();
                            }
                        }
                    }
                    catch { }
                }
                // Eval and Type are read as numeric text and stored as enum names. Eval "2"
                // becomes (LedState)2, and ToString gives the member name, or "2" if LedState
                // defines no member with that value.
                LedState state = (LedState)Convert.ToInt16(Eval);
                MeasurementType mtype = (MeasurementType)Convert.ToInt16(Type);
                // An empty device type maps to UNDEFINED. Any other text is parsed as a number and
                // cast, so "3" becomes (DeviceType)3.
                DeviceType devtype = EZDeviceType == "" ? DeviceType.UNDEFINED : (DeviceType)Convert.ToInt16(EZDeviceType);

                // The holder receives enum names, not numbers, for Eval, Type and the device type.
                ImportedMeasurementHolder.Add(new MeasurementHolder(ID, CMID, Timestamp, RawValue, RawAverage, state.ToString(), mtype.ToString(), IsClosed, IsLowestClosed, IsAssumedClosed, EZDeviceSerial, devtype.ToString(), RawHighestUnclosed, RawLowestClosed, LocationId, "", ""));
            }
        }

        /// <summary>
        /// Builds Measurement models and links each one to its imported Location.
        /// </summary>
        private void ConvertToMeasurements(List<MeasurementHolder> MeasurementHolder)
        {
            foreach (MeasurementHolder MH in MeasurementHolder)
            {
                // A measurement whose Location_Id matches no imported location is still kept, with
                // Location left null. Locations behave differently, since they are dropped when no
                // parent vehicle is found.
                Location loc = ImportedLocations.Where(x => x.Id == MH.LocationId).FirstOrDefault();
                Measurement M = new Measurement()
                {
                    Id = MH.ID,
                    CompleteMeasurementId = MH.CompleteMeasurementID,
                    TimeStamp = MH.Timestamp,
                    RawValue = MH.RawValue,
                    RawAverageValue = MH.RawAverage,
                    Eval = MH.Eval,
                    Type = MH.Type,
                    IsClosed = MH.IsClosed,
                    IsLowestClosed = MH.IsLowestClosed,
                    IsAssumedClosed = MH.IsAssumedClosed,
                    EZDevice_Serial = MH.EZDeviceSerial,
                    EZDevice_Type = MH.EZDeviceType,
                    RawHighestUnclosedValue = MH.RawHighestUnclosed,
                    RawLowestClosedValue = MH.RawLowestClosed,
                    Location = loc
                };
                this.ImportedMeasurements.Add(M);
            }
        }

        /// <summary>
        /// The curve data stage runs last, because conversion attaches each item to a complete
        /// measurement from ImportedCM.
        /// </summary>
        private void CreateCurveDatas(string sql)
        {
            List<CurveDataHolder> ImportedCDHolder = new List<CurveDataHolder>();
            this.ImportedCD.Clear();
            this.CreateSqlCD(sql, this.con, ref ImportedCDHolder);
            this.ConvertToCurveData(ImportedCDHolder);

            List<CurveData> exisitingCD = new List<CurveData>();
            // A snapshot taken before adding, as in the other stages. The duplicate check relies
            // on CurveData equality.
            exisitingCD.AddRange(this.DataContext.CurveData);
            foreach (CurveData item in this.ImportedCD)
            {
                if (!exisitingCD.Contains(item))
                {
                    DataContext.CurveData.Add(item);
                    DataContext.SaveChanges();
                }
            }
        }

        private void CreateSqlCD(string sql, DbConnection con, ref List<CurveDataHolder> ImportedCDHolder)
        {
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            using DbDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                string ID = Guid.NewGuid().ToString();
                string CMID = new Guid().ToString();
                string RawValue = 0.ToString();
                string Time = DateTime.Now.ToString();
                string DeviceName = "";
                // Type keeps the name of ForwardCurve unless the column yields a value.
                string Type = CurveType.ForwardCurve.ToString();
                try
                {
                    ID = rdr["Id"].ToString();
                }
                catch { }
                try
                {
                    CMID = rdr["CompleteMeasurementId"].ToString();
                }
                catch { }
                try
                {
                    RawValue = rdr["RawValue"].ToString();
                }
                catch { }
                try
                {
                    Time = rdr["Time"].ToString();
                }
                catch { }
                try
                {
                    DeviceName = rdr["DeviceName"].ToString();
                }
                catch { }
                try
                {
                    // The column value is cast straight to CurveType. If that cast throws, the
                    // ForwardCurve default stays.
                    Type = ((CurveType)rdr["Type"]).ToString();
                }
                catch { }
                ImportedCDHolder.Add(new CurveDataHolder(ID, CMID, RawValue, Time, DeviceName, Type));
            }
        }

        /// <summary>
        /// Converts the holders to CurveData, then links each item to its parent complete
        /// measurement.
        /// </summary>
        private void ConvertToCurveData(List<CurveDataHolder> CDHolder)
        {
            foreach (CurveDataHolder cdh in CDHolder)
            {
                CurveData CD = new CurveData();
                CD.Id = cdh.ID;
                CD.CompleteMeasurementId = cdh.CMID;
                CD.RawValue = cdh.RawValue;
                CD.Time = cdh.Time;
                CD.DeviceName = cdh.DeviceName;
                CD.Type = cdh.Type;
                this.ImportedCD.Add(CD);
            }
            // This second pass adds each curve item to the CurveData collection of the imported
            // complete measurement whose Id equals its CompleteMeasurementId. Items with no match
            // stay unlinked but are still imported by CreateCurveDatas.
            foreach (CurveData cd in this.ImportedCD)
            {
                CompleteMeasurement cm = ImportedCM.Where(x => x.Id == cd.CompleteMeasurementId).FirstOrDefault();
                if(cm != null)
                {
                    cm.CurveData.Add(cd);
                }
            }
        }
    }
}
