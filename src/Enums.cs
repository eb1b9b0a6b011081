namespace Audit
{
    /// <summary>
    /// Licence features. The product checker gives them as numbers, cast to this enum in member
    /// order; Invalid (0) stands for no usable licence. AuditDemo, the demo licence type, follows
    /// the numbered features.
    /// </summary>
    public enum AuditFeature
    {
        Invalid,
        BaseAudit,
        AuditCMM,
        DFV,
        DBSetup,
        SelectVehicle,
        Devices,
        MultiDevices,
        Measurements,
        ExportMeasurement,
        CurveData,
        PressureCurve,
        Download_Data,
        kDataStorage,
        RecordData,
        RecordSession,
        InfoDmc,
        AuditDemo
    }

    /// <summary>
    /// The connection type combo box is cast to this enum, so its items follow this order.
    /// </summary>
    public enum ConnectionTypes
    {
        Bluetooth,
        Wifi
    }

    /// <summary>
    /// Which kind of units a device mode measures in.
    /// </summary>
    public enum ChangeDeviceUnits
    {
        DistanceUnits,
        SpeedUnits,
        Pressure
    }

    public enum Result
    {
        Ok,
        Failed
    }

    public enum BarcodeScannerResult
    {
        Normal,
        NotFound,
        CouldNotConnect
    }
}
