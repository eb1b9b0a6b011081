// Stand-in for the device maker's entity models (working replacement), written from their
// callers in src/: Entity Framework 6 entities (AuditDataContext), with the members, constructors
// and computed values the program uses. Members that must not be stored are either ignored in
// AuditDataContext.OnModelCreating, read-only, or [NotMapped].
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;

namespace EZMetrology.EZAnything.Data.Models
{
    public class Vehicle : BindableBase
    {
        private string name, vin, description;
        private bool isActive;
        private int age;

        public Vehicle()
        {
        }

        public Vehicle(string name, string vin, string description)
        {
            this.name = name;
            this.vin = vin;
            this.description = description;
            DateCreated = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get => name; set => SetValue(ref name, value); }
        public string Vin { get => vin; set => SetValue(ref vin, value); }
        public string Description { get => description; set => SetValue(ref description, value); }
        public bool IsActive { get => isActive; set => SetValue(ref isActive, value); }
        public int Age { get => age; set => SetValue(ref age, value); }
        public string DateCreated { get; set; }
        public virtual List<Location> Locations { get; set; } = new List<Location>();
    }

    public class Location : BindableBase
    {
        private bool isActive, isViewed;

        public Location()
        {
        }

        public Location(string name, Vehicle vehicle, DoorLocation door)
        {
            Name = name;
            Vehicle = vehicle;
            Door = door;
        }

        public Location(Location l)
        {
            Id = l.Id;
            Name = l.Name;
            Door = l.Door;
            isActive = l.IsActive;
            isViewed = l.IsViewed;
            IsSelected = l.IsSelected;
            LowestClosedSpeed = l.LowestClosedSpeed;
            LowestClosedEnergy = l.LowestClosedEnergy;
            KineticGapEnergy = l.KineticGapEnergy;
            SpeedGapValue = l.SpeedGapValue;
            EnergyGapValue = l.EnergyGapValue;
            LowestClosedSpeedCopy = l.LowestClosedSpeedCopy;
            LowestClosedEnergyCopy = l.LowestClosedEnergyCopy;
            SpeedGapValueCopy = l.SpeedGapValueCopy;
            EnergyGapValueCopy = l.EnergyGapValueCopy;
            TimeStamp = l.TimeStamp;
            Vehicle = l.Vehicle;
            Measurements = l.Measurements;
        }

        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public DoorLocation Door { get; set; }
        public bool IsActive { get => isActive; set => SetValue(ref isActive, value); }
        public bool IsViewed { get => isViewed; set => SetValue(ref isViewed, value); }
        public bool IsSelected { get; set; }
        public double LowestClosedSpeed { get; set; }
        public double LowestClosedEnergy { get; set; }
        public double KineticGapEnergy { get; set; }
        public double SpeedGapValue { get; set; }
        public double EnergyGapValue { get; set; }
        public string LowestClosedSpeedCopy { get; set; }
        public string LowestClosedEnergyCopy { get; set; }
        public string SpeedGapValueCopy { get; set; }
        public string EnergyGapValueCopy { get; set; }
        public string TimeStamp { get; set; }
        public virtual Vehicle Vehicle { get; set; }
        public virtual List<Measurement> Measurements { get; set; } = new List<Measurement>();

        // For speed and for energy readings at this location: flags the lowest closed reading,
        // keeps its value as the device sent it (the window converts it), and the gap from it
        // down to the highest reading that is neither closed nor assumed closed (0 when either is
        // missing), as MainWindow.ChartOptions draws them.
        public void UpdateLowestClosed()
        {
            LowestClosedSpeed = UpdateLowestClosed(MeasurementType.Speed, out var speedGap);
            SpeedGapValue = speedGap;
            LowestClosedEnergy = UpdateLowestClosed(MeasurementType.Energy, out var energyGap);
            EnergyGapValue = energyGap;
        }

        private double UpdateLowestClosed(MeasurementType type, out double gap)
        {
            var readings = Measurements.Where(m => m.Type == type).ToList();
            readings.ForEach(m => m.IsLowestClosed = false);
            var lowestClosed = readings.Where(m => m.IsClosed).OrderBy(m => m.RawValue).FirstOrDefault();
            var highestNotClosed = readings.Where(m => !m.IsClosed && !m.IsAssumedClosed).OrderByDescending(m => m.RawValue).FirstOrDefault();
            if (lowestClosed == null)
            {
                gap = 0;
                return 0;
            }
            lowestClosed.IsLowestClosed = true;
            gap = highestNotClosed == null ? 0 : lowestClosed.RawValue - highestNotClosed.RawValue;
            return lowestClosed.RawValue;
        }
    }

    public class Measurement
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid CompleteMeasurementId { get; set; }
        public DateTime TimeStamp { get; set; }
        public double RawValue { get; set; }
        public double RawAverageValue { get; set; }
        public double RawHighestUnclosedValue { get; set; }
        public double RawLowestClosedValue { get; set; }
        public LedState Eval { get; set; }
        public MeasurementType Type { get; set; }
        public bool IsClosed { get; set; }
        public bool IsLowestClosed { get; set; }
        public bool IsAssumedClosed { get; set; }
        public string EZDevice_Serial { get; set; }
        public DeviceType EZDevice_Type { get; set; }
        public virtual Location Location { get; set; }
        public virtual Model Model { get; set; }
        public virtual ToleranceGroup ToleranceGroup { get; set; }
        public EZSimpleDevice Device { get; set; }
        public UnitsOfMeasurement Unit { get; set; }
        public UnitsOfMeasurement ForceUnit { get; set; }
        public double Radius { get; set; }
        public double SuperRawValue { get; set; }
        public double LaserDistance { get; set; }
        public double Encoder1 { get; set; }
        public double Encoder2 { get; set; }
        public double Encoder3 { get; set; }

        // The reading in Unit: the devices send speeds in mm/s, so m/s and ft/s are converted and
        // every other unit is given as reported.
        public double ActualValue => Unit == UnitsOfMeasurement.M ? RawValue / 1000 : Unit == UnitsOfMeasurement.Feet ? RawValue / 304.8 : RawValue;
        public double LowestClosedValue => RawLowestClosedValue;
    }

    public class CompleteMeasurement
    {
        public CompleteMeasurement()
        {
        }

        // A measurement started from the devices is stamped with the time it starts.
        public CompleteMeasurement(bool isNew)
        {
            if (isNew)
            {
                TimeStamp = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            }
        }

        public Guid Id { get; set; } = Guid.NewGuid();
        public string TimeStamp { get; set; }
        public string Date { get; set; }
        public string Vin { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Vehicle { get; set; }
        public bool HasCurveData { get; set; }
        public bool ShowCurve { get; set; }
        public bool IsSelected { get; set; }
        public bool ClosedStatus => Measurements.Any(m => m.IsClosed);
        public string IsClosedString => ClosedStatus ? "Closed" : "Not Closed";
        public byte[] SetImage { get; set; }
        [NotMapped]
        public List<VehicleClassShort> AvailableVehicles { get; set; }
        public virtual List<Measurement> Measurements { get; set; } = new List<Measurement>();
        public virtual ObservableCollection<CurveData> CurveData { get; set; } = new ObservableCollection<CurveData>();

        public Models.Location GetLocation()
        {
            return Measurements.FirstOrDefault()?.Location;
        }

        // Refreshes the texts copied from the location and vehicle when the group was completed.
        public void UpdateVehicleInfo()
        {
            var location = GetLocation();
            if (location == null)
            {
                return;
            }
            Location = location.Name;
            Vin = location.Vehicle?.Vin;
            Description = location.Vehicle?.Description;
            Vehicle = location.Vehicle?.Name;
        }

        // Readings are counted by the type of device that took them, so an energy device in a
        // mode that sends several readings counts each of them, as the completion count in
        // CompleteMeasurementsViewModel expects.
        public int GetNumberOfPressureMeasurements() => Measurements.Count(m => m.EZDevice_Type == DeviceType.EZPressure);
        public int GetNumberOfEnergyMeasurements() => Measurements.Count(m => m.EZDevice_Type == DeviceType.EZEnergy);
        public int GetNumberOfSpeedMeasurements() => Measurements.Count(m => m.EZDevice_Type == DeviceType.EZSpeed);
    }

    public class CurveData
    {
        public CurveData()
        {
        }

        public CurveData(Guid completeMeasurementId, double rawValue, double time, string deviceName, CurveType type)
        {
            CompleteMeasurementId = completeMeasurementId;
            RawValue = rawValue;
            Time = time;
            DeviceName = deviceName;
            Type = type;
        }

        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid CompleteMeasurementId { get; set; }
        public double RawValue { get; set; }
        public double Time { get; set; }
        public string DeviceName { get; set; }
        public CurveType Type { get; set; }
        public double GraphValue { get; set; }
        public double ActualValue => RawValue;
    }

    public class Model
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public byte[] HoodImage { get; set; }
        public byte[] TrunkImage { get; set; }
        public byte[] LHFRImage { get; set; }
        public byte[] RHFRImage { get; set; }
        public byte[] LHRRImage { get; set; }
        public byte[] RHRRImage { get; set; }
        public byte[] VehicleImage { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public DeviceMode LHFRMode { get; set; }
        public DeviceMode LHRRMode { get; set; }
        public DeviceMode RHFRMode { get; set; }
        public DeviceMode RHRRMode { get; set; }
        public DeviceMode TrunkMode { get; set; }
        public DeviceMode HoodMode { get; set; }
        public double LHFRRadius { get; set; }
        public double LHRRRadius { get; set; }
        public double RHFRRadius { get; set; }
        public double RHRRRadius { get; set; }
        public double TrunkRadius { get; set; }
        public double HoodRadius { get; set; }
        public UnitsOfMeasurement SpeedUnit { get; set; }
        public UnitsOfMeasurement ForceUnit { get; set; }
        public UnitsOfMeasurement EnergyUnit { get; set; }
    }

    public class ToleranceGroup
    {
        public Guid Id { get; set; } = Guid.NewGuid();
    }

    // A device as stored by the device link; only its serial number and type are read. The other
    // arguments the callers pass are empty (0, "", null, false).
    public class EZDevice
    {
        public EZDevice(string serial, DeviceType type, int number, string text, object value1, object value2, object value3, object value4, object value5, bool flag)
        {
            Serial = serial;
            Type = type;
        }

        public string Serial { get; set; }
        public DeviceType Type { get; set; }
    }

    // A vehicle as the measurement editor lists it: its Id as text, its name and its locations.
    public class VehicleClassShort
    {
        public VehicleClassShort(Vehicle vehicle)
        {
            ID = vehicle.Id.ToString();
            Name = vehicle.Name;
            DoorLocations = vehicle.Locations.Select(l => l.Name).ToList();
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public List<string> DoorLocations { get; set; }

        public override string ToString() => Name;
    }
}
