// Stand-in for the device maker's libraries (working replacement): the enums the program names,
// one member per meaning.
// UnitsOfMeasurement starts with the speed units in the order of the speed
// combo box, whose index the code casts to the enum. MeasurementType keeps the numbers old
// databases store (DBConversion casts them): 7 is not used.
namespace EZMetrology.EZAnything.Data
{
    public enum DeviceType
    {
        UNDEFINED, EZSpeed, EZEnergy, EZPressure, EZKinetic, EZDuoEnergy
    }

    public enum DeviceMode
    {
        Normal, None, Displacement, Thickness, Speed, Energy, CoF, Gap, Pressure, Peaking, BatchCollection, Calibrated,
        CrashTest, ManualSetup, EZTouchUSBMode, EZTorque2400Duo, RecordOn, RecordPressure, Graph, Monitor, EzEnergy, EzForce,
        EzTough
    }

    public enum InitializationStatus { NotInitialized, Discovering, Initializing, Initialized }

    public enum DoorLocation { None, LeftFront, LeftRear, RightFront, RightRear, Hood, Trunk }

    public enum LedState { UNDEFINED, Red, Yellow, Green, All }

    public enum MeasurementType { Speed, Force, Energy, Pressure, Vacuum, Time, EnergySpeed, KineticEnergy = 8, Angle, Torque }

    public enum CurveType { ForwardCurve, Force, Speed, Pressure, Gyro }

    public enum UnitsOfMeasurement
    {
        Mm, M, Feet, Deg, Newton, LbForce, KgForce, Mbar, Pascal, Mmhg, MmH2O, Joule, None, Foot_Pons, Newton_Meters,
        Kilojoules, Kilojoules_Per_Meter_Squared, MaximumForces
    }

    public enum EZUnits { MetersPerSecond, FeetPerSecond, MilesPerHour, KiloknotsPerHour, InchesPerSecond, Unknown }

    public enum ReadyType { Device, Location }
}
