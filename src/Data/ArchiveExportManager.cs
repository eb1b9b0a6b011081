/*
 * Exports the locations selected in the main view model, together with their vehicles,
 * measurements, complete measurements and curve data, as five CSV files in a fixed temp folder,
 * then zips that folder to a chosen path. The two-argument constructor runs the whole job: it
 * removes old CSVs, fills the five shared lists in dependency order, writes one CSV per list,
 * zips, sets SaveSuccessful and deletes the temp folder. CreateExcell is a second path that writes
 * the same lists as worksheets of one .xlsx file. Every writer reads the shared lists, so
 * PopulateListsWithSelectedData must run before any of them.
 */
using ClosedXML.Excel;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using Measurement = EZMetrology.EZAnything.Data.Models.Measurement;
using System.IO;
using Audit.Data.ViewModels;
using System.IO.Compression;

namespace Audit.Data
{
	/// <summary>
	/// Each instance holds the data for a single export; the two-argument constructor performs that
	/// export as soon as the object is built.
	/// </summary>
	public class ArchiveExportManager
    {
        /// <summary>
        /// Source of every exported record: the location selection flags, the vehicle list and the
        /// DataContext collections are all read through it.
        /// </summary>
        private MainViewModel mainViewModel;

        /// <summary>
        /// Destination of the zip archive in the constructor path, or of the .xlsx workbook in
        /// CreateExcell.
        /// </summary>
        private string SaveLocation;
        private ExpVehicle SelectedVehicle;
        private CurveData SelectedCurveData;
        /// <summary>
        /// Read by the caller after construction or after CreateExcell to learn whether the output
        /// was produced.
        /// </summary>
        public bool SaveSuccessful;

        /// <summary>
        /// The whole contents of this folder go into the archive and the folder is then deleted
        /// recursively, so any other file placed here is zipped and removed too.
        /// </summary>
        private string templocation = @"C:\Users\Public\Documents\EZMetrology\Audit\Temp\";
        /// <summary>
        /// The five CSV paths below all sit inside templocation; CheckIfAllFilesExist requires
        /// every one of them before zipping.
        /// </summary>
        private string locationpath = @"C:\Users\Public\Documents\EZMetrology\Audit\Temp\Locations.csv";
        private string vehiclespath = @"C:\Users\Public\Documents\EZMetrology\Audit\Temp\Vehicles.csv";
        private string MeasurementsPath = @"C:\Users\Public\Documents\EZMetrology\Audit\Temp\Measurements.csv";
        private string CompleteMeasurementsPath = @"C:\Users\Public\Documents\EZMetrology\Audit\Temp\CompleteMeasurements.csv";
        private string CurveDataPath = @"C:\Users\Public\Documents\EZMetrology\Audit\Temp\CurveData.csv";

        /// <summary>
        /// Shared state filled by PopulateListsWithSelectedData, read by every Create...Tab and
        /// Create...CSV method, and emptied by DeleteTempFilesAndClearVariables.
        /// </summary>
        List<Location> AllSelectedLocations = new List<Location>();
        List<CurveData> AllSelectedCurveData = new List<CurveData>();
        List<Measurement> AllSelectedMeasurements = new List<Measurement>();
        List<CompleteMeasurement> AllSelectedCompleteMeasurments = new List<CompleteMeasurement>();
        List<Vehicle> AllSelectedVehicles = new List<Vehicle>();
        List<string> VehicleNamesList = new List<string>();
        
        /// <summary>
        /// Leaves mainViewModel and SaveLocation null, and no other member of this class assigns
        /// them.
        /// </summary>
        public ArchiveExportManager()
        {
        }

		/// <summary>
		/// Runs synchronously to completion; SaveSuccessful is only meaningful once the constructor
		/// returns.
		/// </summary>
		public ArchiveExportManager(string savelocation, MainViewModel model)
        {
            
            mainViewModel = model;
            SaveLocation = savelocation;
            // The CSV writers append rather than overwrite, so leftover files from an earlier run
            // must be removed first or they would gain a second header and repeated rows.
            CreateTempLocationandDeleteExistingFiles();

            // Any exception while gathering data or writing a CSV marks the export as failed.
            try
            {
                CreateCSV();

            }
            catch (Exception)
            {

                SaveSuccessful = false;
                // On this early return the lists and the temp folder are left as they are; the
                // next run's cleanup step deletes the five CSV files.
                return;
            }
            // The zip step reports failure as false instead of throwing, so both outcomes reach
            // the cleanup below.
            if (!CreateZipFileAndSave())
            {
				SaveSuccessful = false;
			}
            else
            {
				SaveSuccessful = true;
			}
			// Runs after both success and zip failure, so the CSVs never outlive the export once
			// zipping has been attempted.
			DeleteTempFilesAndClearVariables();
		}

		/// <summary>
		/// Creates the temp folder when it is missing and deletes only the five known CSV files;
		/// any other file in the folder stays and would be zipped later.
		/// </summary>
		public void CreateTempLocationandDeleteExistingFiles()
        {
            if (!Directory.Exists(templocation))
            {
                Directory.CreateDirectory(templocation); //Creates the Temp Folder if it doesn't exist.
            }
            if (File.Exists(locationpath))
            {
                File.Delete(locationpath);
            }
            if (File.Exists(vehiclespath))
            {
                File.Delete(vehiclespath);
            }
            if (File.Exists(MeasurementsPath))
            {
                File.Delete(MeasurementsPath);
            }
            if(File.Exists(CompleteMeasurementsPath))
            {
                File.Delete(CompleteMeasurementsPath);
            }
            if(File.Exists(CurveDataPath))
            {
                File.Delete(CurveDataPath);
            }
            
        }

        /// <summary>
        /// Writes the five worksheets to SaveLocation as one workbook and never touches the temp
        /// folder; the using declaration disposes the workbook when the method ends.
        /// </summary>
        public void CreateExcell()
        {

            PopulateListsWithSelectedData();

            using XLWorkbook archiveworkbook = CreateWorkbookWithData();
            
            
            archiveworkbook.SaveAs(SaveLocation); //Saves output .xlsx to directory
            // SaveAs reports failure by throwing, and such an exception propagates to the caller;
            // the existence check only sets the flag after a save that returned.
            if (File.Exists(SaveLocation))
            {
                SaveSuccessful = true;
                
            }
            else
            {
                SaveSuccessful = false;
            }
        }

        /// <summary>
        /// Fills the lists, then writes the five files; each writer reads a list filled by the
        /// first step.
        /// </summary>
        public void CreateCSV ()
        {
            PopulateListsWithSelectedData();

            CreateLocationsCSV();
            CreateVehiclesCSV();
            CreateMeasurementsCSV();
            CreateCompleteMeasurementsCSV();
            CreateCurveDataCSV();

            
        }

        /// <summary>
        /// The order matters: vehicles and measurements come from AllSelectedLocations, complete
        /// measurements from AllSelectedMeasurements, and curve data from
        /// AllSelectedCompleteMeasurments. Moving a step earlier would make it read a list that is
        /// still empty or left over from before.
        /// </summary>
        public void PopulateListsWithSelectedData()
        {
            AllSelectedLocations = GetSelectedLocations(); //Populates the Class with the locations that are selected
            AllSelectedVehicles = GetVehicleByListIdFromSelected();
            AllSelectedMeasurements = GetMeasurementsByLocationIds(); //Populates the Class with measurements that are tied to the locations that are selected
            AllSelectedCompleteMeasurments = GetCompleteMeasurementsByMeasurements(); //Populates the Class with Complete Measurements tied to the measurements that are selected
            AllSelectedCurveData = GetCurveDataByCompleteMeasurementID(); //Populates the class with the Curvedata related to the complete measurements that are selected.
        }

        /// <summary>
        /// Returns a new workbook holding five sheets in a fixed order; the caller owns it and must
        /// dispose it.
        /// </summary>
        public XLWorkbook CreateWorkbookWithData()
        {
            XLWorkbook wb = new XLWorkbook();
           
            CreateLocationsTab(wb);
            CreateVehiclesTab(wb);
            CreateMeasurementsTab(wb);
            CreateCompleteMeasurementsTab(wb);
            CreateCurveDataTab(wb);
            return wb;
        }
        
        /// <summary>
        /// Row 1 holds the headers and each location fills one row from row 2 on; every value is
        /// written as its ToString text, so the cells hold strings.
        /// </summary>
        public void CreateLocationsTab(XLWorkbook workbook)
        {
            var wb = workbook;
            var ws = wb.AddWorksheet("Locations");
            int rowID = 1;
            ws.Row(rowID).Cell(1).Value = "ID";
            ws.Row(rowID).Cell(2).Value = "Name";
            ws.Row(rowID).Cell(3).Value = "IsViewed";
            ws.Row(rowID).Cell(4).Value = "IsActive";
            ws.Row(rowID).Cell(5).Value = "Lowest Closed Speed";
            ws.Row(rowID).Cell(6).Value = "Lowest Closed Energy";
            ws.Row(rowID).Cell(7).Value = "Door";
            ws.Row(rowID).Cell(8).Value = "KineticgapEnergy";
            ws.Row(rowID).Cell(9).Value = "Vehicle_Id";
           
            foreach (var item in AllSelectedLocations)
            {
                rowID++;
                // Name must be non-null, and so must Vehicle for the last column, or the row
                // throws a NullReferenceException.
                ws.Row(rowID).Cell(1).Value = item.Id.ToString();
                ws.Row(rowID).Cell(2).Value = item.Name.ToString();
                ws.Row(rowID).Cell(3).Value = item.IsViewed.ToString();
                ws.Row(rowID).Cell(4).Value = item.IsActive.ToString();
                ws.Row(rowID).Cell(5).Value = item.LowestClosedSpeed.ToString();
                ws.Row(rowID).Cell(6).Value = item.LowestClosedEnergy.ToString();
                ws.Row(rowID).Cell(7).Value = item.Door.ToString();
                ws.Row(rowID).Cell(8).Value = item.KineticGapEnergy.ToString();
                ws.Row(rowID).Cell(9).Value =item.Vehicle.Id.ToString();
                
            }

            
        }

        /// <summary>
        /// Nine columns matching the header; free text and numbers that a culture may print with a
        /// decimal comma pass through CsvField, while IDs, booleans and Door are written raw.
        /// </summary>
        public void CreateLocationsCSV()
        {
            List<string> rows = new List<string>();
            string filepath = locationpath;
            string header = "ID,Name,IsViewed,IsActive,LowestClosedSpeed,LowestClosedEnergy,Door,KineticGapEnergy,VehicleID";
            rows.Add(header);

            foreach (var item in AllSelectedLocations)
            {
                string loc = item.Id.ToString() + "," + CsvField(item.Name.ToString()) + "," + item.IsViewed.ToString() + ","
                    + item.IsActive.ToString() + "," + CsvField(item.LowestClosedSpeed.ToString()) + ","
                    + CsvField(item.LowestClosedEnergy.ToString()) + "," + item.Door.ToString() + "," + CsvField(item.KineticGapEnergy.ToString())
                    + "," + item.Vehicle.Id.ToString();
                rows.Add(loc);
            }

            // AppendAllLines creates the file when it is absent and appends otherwise, which is
            // why the cleanup step deletes it before each run.
            System.IO.File.AppendAllLines(filepath, rows);


        }

        /// <summary>
        /// One CSV field. Text holding a comma, a quote or a line break, such as a name or a number
        /// written with a decimal comma, is put in quotes with its quotes doubled, so the row keeps
        /// the header's columns. ArchiveImportManager reads it back.
        /// </summary>
        public static string CsvField(string text)
        {
            // A sample value of 12,5 becomes "12,5" with quotes, a name Bay "A" becomes "Bay
            // ""A""" with the inner quotes doubled, and Door 1 stays unchanged. A null text throws
            // on IndexOfAny.
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Seven columns, one row per vehicle from row 2; Name, Vin and Description must be
        /// non-null for their ToString calls.
        /// </summary>
        public void CreateVehiclesTab(XLWorkbook workbook)
        {
            int rowID = 1;
            var wb = workbook;
            var ws = wb.AddWorksheet("Vehicles");
            ws.Row(rowID).Cell(1).Value = "ID";
            ws.Row(rowID).Cell(2).Value = "Name";
            ws.Row(rowID).Cell(3).Value = "Vin";
            ws.Row(rowID).Cell(4).Value = "Description";
            ws.Row(rowID).Cell(5).Value = "IsActive";
            ws.Row(rowID).Cell(6).Value = "DateCreated";
            ws.Row(rowID).Cell(7).Value = "Age";

            
            foreach (var item in AllSelectedVehicles)
            {
                rowID++;
                ws.Row(rowID).Cell(1).Value = item.Id.ToString();
                ws.Row(rowID).Cell(2).Value = item.Name.ToString();
                ws.Row(rowID).Cell(3).Value = item.Vin.ToString();
                ws.Row(rowID).Cell(4).Value = item.Description.ToString();
                ws.Row(rowID).Cell(5).Value = item.IsActive.ToString();
                ws.Row(rowID).Cell(6).Value = item.DateCreated.ToString();
                ws.Row(rowID).Cell(7).Value = item.Age.ToString();
            }

        }

        /// <summary>
        /// Id, IsActive and Age are written raw; the remaining four fields go through CsvField
        /// because they may hold commas.
        /// </summary>
        public void CreateVehiclesCSV()
        {
            List<string> rows = new List<string>();
            string filepath = vehiclespath;
            string header = "ID,Name,Vin,Description,IsActive,DateCreated,Age";
            rows.Add(header);

            foreach (var item in AllSelectedVehicles)
            {
                string row = item.Id.ToString() + "," + CsvField(item.Name.ToString()) + "," + CsvField(item.Vin.ToString()) + ","
                    + CsvField(item.Description.ToString()) + "," + item.IsActive.ToString() + ","
                    + CsvField(item.DateCreated.ToString()) + "," + item.Age.ToString();
                rows.Add(row);
            }

            System.IO.File.AppendAllLines(filepath, rows);

        }

        /// <summary>
        /// Seventeen columns; Location must be non-null. The Model_Id and ToleranceGroup_Id cells
        /// are written as empty strings here, while the CSV writer fills them.
        /// </summary>
        public void CreateMeasurementsTab(XLWorkbook workbook)
        {
            int rowID = 1;
            var wb = workbook;
            var ws = wb.AddWorksheet("Measurements");
            ws.Row(rowID).Cell(1).Value = "Id";
            ws.Row(rowID).Cell(2).Value = "CompleteMeasurementId";
            ws.Row(rowID).Cell(3).Value = "TimeStamp";
            ws.Row(rowID).Cell(4).Value = "RawValue";
            ws.Row(rowID).Cell(5).Value = "RawAverageValue";
            ws.Row(rowID).Cell(6).Value = "Eval";
            ws.Row(rowID).Cell(7).Value = "Type";
            ws.Row(rowID).Cell(8).Value = "IsClosed";
            ws.Row(rowID).Cell(9).Value = "IsLowestClosed";
            ws.Row(rowID).Cell(10).Value = "IsAssumedClosed";
            ws.Row(rowID).Cell(11).Value = "EZDevice_Serial";
            ws.Row(rowID).Cell(12).Value = "EZDevice_Type";
            ws.Row(rowID).Cell(13).Value = "RawHighestUnclosedValue";
            ws.Row(rowID).Cell(14).Value = "RawLowestUnclosedValue";
            ws.Row(rowID).Cell(15).Value = "Location_Id";
            ws.Row(rowID).Cell(16).Value = "Model_Id";
            ws.Row(rowID).Cell(17).Value = "ToleranceGroup_Id";

            
            foreach (var item in AllSelectedMeasurements)
            {
                rowID++;
                ws.Row(rowID).Cell(1).Value = item.Id.ToString();
                ws.Row(rowID).Cell(2).Value = item.CompleteMeasurementId.ToString();
                ws.Row(rowID).Cell(3).Value = item.TimeStamp.ToString();
                ws.Row(rowID).Cell(4).Value = item.RawValue.ToString();
                ws.Row(rowID).Cell(5).Value = item.RawAverageValue.ToString();
                ws.Row(rowID).Cell(6).Value = item.Eval.ToString();
                ws.Row(rowID).Cell(7).Value = item.Type.ToString();
                ws.Row(rowID).Cell(8).Value = item.IsClosed.ToString();
                ws.Row(rowID).Cell(9).Value = item.IsLowestClosed.ToString();
                ws.Row(rowID).Cell(10).Value = item.IsAssumedClosed.ToString();
                ws.Row(rowID).Cell(11).Value = item.EZDevice_Serial.ToString();
                ws.Row(rowID).Cell(12).Value = item.EZDevice_Type.ToString();
                ws.Row(rowID).Cell(13).Value = item.RawHighestUnclosedValue.ToString();
                ws.Row(rowID).Cell(14).Value = item.RawLowestClosedValue.ToString();
                ws.Row(rowID).Cell(15).Value = item.Location.Id.ToString();
                ws.Row(rowID).Cell(16).Value = "";
                ws.Row(rowID).Cell(17).Value = "";
            }

        }

        /// <summary>
        /// Seventeen columns matching the header; null entries in the list are skipped, and each
        /// remaining entry needs a non-null Location.
        /// </summary>
        public void CreateMeasurementsCSV()
        {
            List<string> rows = new List<string>();
            string filepath = MeasurementsPath;
            string header = "ID,CompleteMeasurementID,Timestamp,RawValue,RawAverageValue,Eval,Type,IsClosed,IsLowestClosed,IsAssumedClosed,EZDevice_Serial,EZDevice_Type,RawHighestUnclosedValue,RawLowestClosedValue,LocationID,ModelID,ToleraceGroupID";
            rows.Add(header);

            foreach (var item in AllSelectedMeasurements)
            {
                // Defaults to empty so that the row keeps all seventeen columns when the
                // measurement has no model or tolerance group.
                string _itemModel =  "";
                string _itemTolGrp = "";
                if (item!= null)
                {
                    if (item.Model != null)
                        _itemModel = item.Model.Id.ToString();
                    if (item.ToleranceGroup != null)
                        _itemTolGrp = item.ToleranceGroup.Id.ToString();
                    string row = item.Id.ToString() + "," + item.CompleteMeasurementId.ToString() + "," + CsvField(item.TimeStamp.ToString()) + ","
                    + CsvField(item.RawValue.ToString()) + "," + CsvField(item.RawAverageValue.ToString()) + ","
                    + item.Eval.ToString() + "," + item.Type.ToString() + "," + item.IsClosed.ToString()
                    + "," + item.IsLowestClosed.ToString() + "," + item.IsAssumedClosed.ToString()
                    + "," + CsvField(item.EZDevice_Serial.ToString()) + "," + item.EZDevice_Type.ToString() + ","
                    + CsvField(item.RawHighestUnclosedValue.ToString()) + "," + CsvField(item.RawLowestClosedValue.ToString())
                    + "," + item.Location.Id.ToString() + "," + _itemModel + "," + _itemTolGrp;
                    rows.Add(row);
                }
            }

            System.IO.File.AppendAllLines(filepath, rows);
        }

        /// <summary>
        /// Location and Vehicle are written as the ToString text of those values themselves, not as
        /// IDs. Every entry must be non-null, including any null added by
        /// GetCompleteMeasurementsByMeasurements.
        /// </summary>
        public void CreateCompleteMeasurementsTab(XLWorkbook workbook)
        {
            int rowID = 1;
            var wb = workbook;
            var ws = wb.AddWorksheet("CompleteMeasurements");
            ws.Row(rowID).Cell(1).Value = "Id";
            ws.Row(rowID).Cell(2).Value = "HasCurveData";
            ws.Row(rowID).Cell(3).Value = "ShowCurve";
            ws.Row(rowID).Cell(4).Value = "Vin";
            ws.Row(rowID).Cell(5).Value = "Description";
            ws.Row(rowID).Cell(6).Value = "Location";
            ws.Row(rowID).Cell(7).Value = "Vehicle";
            ws.Row(rowID).Cell(8).Value = "TimeStamp";

            foreach (var item in AllSelectedCompleteMeasurments)
            {
                rowID++;
                ws.Row(rowID).Cell(1).Value = item.Id.ToString();
                ws.Row(rowID).Cell(2).Value = item.HasCurveData.ToString();
                ws.Row(rowID).Cell(3).Value = item.ShowCurve.ToString();
                ws.Row(rowID).Cell(4).Value = item.Vin.ToString();
                ws.Row(rowID).Cell(5).Value = item.Description.ToString();
                ws.Row(rowID).Cell(6).Value = item.Location.ToString();
                ws.Row(rowID).Cell(7).Value = item.Vehicle.ToString();
                ws.Row(rowID).Cell(8).Value = item.TimeStamp.ToString();
            }
        }

        /// <summary>
        /// Eight columns matching the header; Id and the two flags are written raw, the rest
        /// through CsvField.
        /// </summary>
        public void CreateCompleteMeasurementsCSV()
        {
            List<string> rows = new List<string>();
            string filepath = CompleteMeasurementsPath;
            string header = "ID,HasCurveData,ShowCurve,Vin,Description,Location,Vehicle,Timestamp";
            rows.Add(header);

            foreach (var item in AllSelectedCompleteMeasurments)
            {
                string row = item.Id.ToString() + "," + item.HasCurveData.ToString() + "," + item.ShowCurve.ToString() + ","
                    + CsvField(item.Vin.ToString()) + "," + CsvField(item.Description.ToString()) + ","
                    + CsvField(item.Location.ToString()) + "," + CsvField(item.Vehicle.ToString()) + "," + CsvField(item.TimeStamp.ToString());
                rows.Add(row);
            }

            System.IO.File.AppendAllLines(filepath, rows);
        }

        /// <summary>
        /// One row per curve-data entry; DeviceName must be non-null for its ToString call.
        /// </summary>
        public void CreateCurveDataTab(XLWorkbook workbook)
        {
            int rowID = 1;
            var wb = workbook;
            var ws = wb.AddWorksheet("Curve Data");
            ws.Row(rowID).Cell(1).Value = "Id";
            ws.Row(rowID).Cell(2).Value = "CompleteMeasurementId";
            ws.Row(rowID).Cell(3).Value = "RawValue";
            ws.Row(rowID).Cell(4).Value = "Time";
            ws.Row(rowID).Cell(5).Value = "DeviceName";
            ws.Row(rowID).Cell(6).Value = "Type";

            foreach (var item in AllSelectedCurveData)
            {
                rowID++;
                ws.Row(rowID).Cell(1).Value = item.Id.ToString();
                ws.Row(rowID).Cell(2).Value = item.CompleteMeasurementId.ToString();
                ws.Row(rowID).Cell(3).Value = item.RawValue.ToString();
                ws.Row(rowID).Cell(4).Value = item.Time.ToString();
                ws.Row(rowID).Cell(5).Value = item.DeviceName.ToString();
                ws.Row(rowID).Cell(6).Value = item.Type.ToString();
            }
        }

        /// <summary>
        /// Six columns; RawValue, Time and DeviceName go through CsvField because a number or time
        /// may print with a comma.
        /// </summary>
        public void CreateCurveDataCSV()
        {
            List<string> rows = new List<string>();
            string filepath = CurveDataPath;
            string header = "ID,CompleteMeasurementID,RawValue,Time,DeviceName,Type";
            rows.Add(header);

            foreach (var item in AllSelectedCurveData)
            {
                string row = item.Id.ToString() + "," + item.CompleteMeasurementId.ToString() + "," + CsvField(item.RawValue.ToString()) + ","
                    + CsvField(item.Time.ToString()) + "," + CsvField(item.DeviceName.ToString()) + ","
                    + item.Type.ToString();
                rows.Add(row);
            }

            System.IO.File.AppendAllLines(filepath, rows);
        }

		/// <summary>
		/// Zips only when all five CSVs are present. CreateFromDirectory stores the folder's
		/// contents without the folder itself and throws when a file already exists at
		/// SaveLocation; that exception, like any other, becomes false.
		/// </summary>
		public bool CreateZipFileAndSave()
		{
            if (CheckIfAllFilesExist())
            {
                try
                {
                    ZipFile.CreateFromDirectory(templocation, SaveLocation);
                    return true;
                }
                catch
                {
                    return false;
                    
                }
            }
            else
            {
                return false;
            }

            

		}

        /// <summary>
        /// Returns false if even one of the five files is missing. An empty list still produces its
        /// header line, so every writer that ran leaves a file behind.
        /// </summary>
        public bool CheckIfAllFilesExist()
        {
            if (!File.Exists(locationpath) || !File.Exists(vehiclespath) || !File.Exists(MeasurementsPath) ||
                !File.Exists(CompleteMeasurementsPath) || !File.Exists(CurveDataPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empties the lists so the instance no longer holds exported data, then deletes the temp
        /// folder and everything in it. Exceptions from the delete are not caught here.
        /// </summary>
        public void DeleteTempFilesAndClearVariables()
        {
            AllSelectedCompleteMeasurments.Clear();
            AllSelectedCurveData.Clear();
            AllSelectedLocations.Clear();
            AllSelectedMeasurements.Clear();
            AllSelectedVehicles.Clear();
            Directory.Delete(templocation, true);
        }

        /// <summary>
        /// Selection is read from each location's IsSelected flag; the result keeps the order of
        /// the view model's list.
        /// </summary>
        public List<Location> GetSelectedLocations()
        {
            return mainViewModel.LocationViewModel.Locations.Where(x => x.IsSelected == true).ToList();
        }

        /// <summary>
        /// Compares IDs as strings and scans the whole Measurements collection once per selected
        /// location. With two selected locations, the collection is read twice. Every measurement
        /// in it needs a non-null Location, or the filter throws.
        /// </summary>
        public List<Measurement> GetMeasurementsByLocationIds()
        {
            List<string> locids = new List<string>();
            List<Measurement> measure = new List<Measurement>();
            foreach (var loc in AllSelectedLocations)
            {
                var id = loc.Id.ToString();
                if (id != null)
                    locids.Add(id);
            }

            foreach (var id in locids)
            {
                List<Measurement> m = mainViewModel.DataContext.Measurements.Where(x => x.Location.Id.ToString() == id).ToList();

                measure.AddRange(m);
            }

            return measure;
        }

        /// <summary>
        /// For each complete-measurement ID, scans all of DataContext.CurveData and collects the
        /// matches. A null entry in AllSelectedCompleteMeasurments throws on its Id.
        /// </summary>
        public List<CurveData> GetCurveDataByCompleteMeasurementID()
        {
            List<CurveData> SelectedCurveData = new List<CurveData>();
            List<String> CompleteMeasuremntIDs = new List<string>();

            foreach (var measurement in AllSelectedCompleteMeasurments)
            {
                var measurementID = measurement.Id.ToString();
                CompleteMeasuremntIDs.Add(measurementID);
            }
            foreach (var id in CompleteMeasuremntIDs)
            {
                
                foreach (var curvedata in mainViewModel.DataContext.CurveData)
                {
                    if (curvedata.CompleteMeasurementId.ToString() == id)
                    {
                        var _curvedata = curvedata;
                        SelectedCurveData.Add(_curvedata);
                    }
                }
            }

            // Keeps the first entry for each Id, in the order the Ids first appeared. If curve
            // data 40 was collected twice, it is exported once.
            return SelectedCurveData.GroupBy(x => x.Id).Select(x => x.First()).ToList();
        }


        /// <summary>
        /// Each selected location needs a non-null Vehicle. The IDs gathered here are matched
        /// against the view model's Vehicles, and IDs with no match are left out.
        /// </summary>
        public List<Vehicle> GetVehicleByListIdFromSelected()
        {
            List<string> VehicleIdsfromAllLocations = new List<string>();
         
            foreach (var loc in AllSelectedLocations)
            {
                    var id = loc.Vehicle.Id.ToString();
                    VehicleIdsfromAllLocations.Add(id);
            }
            List<Vehicle> SelectedVehicles = new List<Vehicle>();
            foreach (var id in VehicleIdsfromAllLocations)
            {
                foreach (var veh in mainViewModel.LocationViewModel.Vehicles)
                {
                    if (veh.Id.ToString() == id)
                    {
                        var _veh = veh;
                        // The same list element is found on every match, so three locations on one
                        // vehicle still give a single entry.
                        if (!SelectedVehicles.Contains(_veh))
                        {
                            SelectedVehicles.Add(_veh);
                        }
                    }
                }
            }

            return SelectedVehicles;

        }
        /// <summary>
        /// Returns one entry per complete measurement. Three measurements sharing
        /// CompleteMeasurementId 7 add record 7 once.
        /// </summary>
        public List<CompleteMeasurement> GetCompleteMeasurementsByMeasurements()
        {
            // Null measurements are skipped when the IDs are gathered, and Distinct then reduces
            // the IDs to one lookup per complete measurement.
            List<string> CompleteMeasurementIDs = new List<string>();
            List<CompleteMeasurement> CMList = new List<CompleteMeasurement>();
            foreach (var item in AllSelectedMeasurements)
            {
               if (item!=null)
                {
                    var itemCompID = item.CompleteMeasurementId.ToString();
                    CompleteMeasurementIDs.Add(itemCompID);
                }
            }
            foreach (var id in CompleteMeasurementIDs.Distinct())
            {
                // When no complete measurement has this ID, FirstOrDefault gives null and that
                // null is added to the list.
                CompleteMeasurement comp = mainViewModel.DataContext.CompleteMeasurements.Where(x => x.Id.ToString() == id).FirstOrDefault();
                CMList.Add(comp);

            }
            return CMList;
        }

   }

}
