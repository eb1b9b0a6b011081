using System.Configuration;
using System.Runtime.CompilerServices;
using EZMetrology.EZAnything.Data;

namespace Audit.Properties
{
    /// <summary>
    /// The session settings the window reads and writes beside those in Settings.Designer.cs.
    /// Speed tolerances are kept in the units the panel shows, energy ones in base units; 0
    /// means not set yet.
    /// </summary>
    internal sealed partial class Settings
    {
        /// <summary>
        /// User-scoped, so each Windows user keeps a separate value. The default string is
        /// converted to the property's type when first read, so every default below must parse as
        /// that type.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double ActualEzSpeedUpperTolerance { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double ActualEzSpeedUpperWarning { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double ActualEzSpeedLowerWarning { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double ActualEzSpeedLowerTolerance { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double ActualEzSpeedGapTolerance { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyUtBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyUwBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyLwBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyLtBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyGtBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyMaBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyRaBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double EzEnergyMmAngleBase { get => Get<double>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int EzSpeedAxisOption { get => Get<int>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int EZEnergySpeedAxisOption { get => Get<int>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int EZEnergyForceAxisOption { get => Get<int>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int EzEnergyEnergyAxisOption { get => Get<int>(); set => Set(value); }

        /// <summary>
        /// An enum default is converted from its text, so the string must match a member name of
        /// that enum exactly.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Mm")]
        public UnitsOfMeasurement SpeedUnits { get => Get<UnitsOfMeasurement>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Mm")]
        public UnitsOfMeasurement EnergySpeedUnits { get => Get<UnitsOfMeasurement>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Newton")]
        public UnitsOfMeasurement EnergyForceUnits { get => Get<UnitsOfMeasurement>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Joule")]
        public UnitsOfMeasurement EnergyUnits { get => Get<UnitsOfMeasurement>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Joule")]
        public UnitsOfMeasurement KineticEnergyUnits { get => Get<UnitsOfMeasurement>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Mbar")]
        public UnitsOfMeasurement PressureUnits { get => Get<UnitsOfMeasurement>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowActiveDoorOnlyInGraph { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowActiveDoorOnlyInEnergyGraph { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowActiveDoorOnlyInEnergySpeedGraph { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowActiveDoorOnlyInEnergyForceGraph { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowActiveDevicesOnly { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowOnlyPreviouslyConnectDevices { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowEzspeedToleranceLines { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowEzenergyToleranceLines { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PressureLinesVisible { get => Get<bool>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Blue")]
        public string PressureSeries1Color { get => Get<string>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Red")]
        public string PressureSeries2Color { get => Get<string>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Green")]
        public string PressureSeries3Color { get => Get<string>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Orange")]
        public string PressureSeries4Color { get => Get<string>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Invalid")]
        public AuditFeature SoftwareType { get => Get<AuditFeature>(); set => Set(value); }

        [UserScopedSetting, DefaultSettingValue("Bluetooth")]
        public ConnectionTypes EnabledConnectionTypes { get => Get<ConnectionTypes>(); set => Set(value); }

        /// <summary>
        /// Writes the current values to the user's settings file.
        /// </summary>
        public void SaveSettings()
        {
            // Only user-scoped settings are written, so until this runs, changes made through the
            // setters last only for the current session.
            Save();
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each property reads the
        /// setting stored under its own name. Renaming a property changes the key, and a value
        /// saved under the old name is no longer read, so the default applies again.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null)
        {
            // The indexer returns object, so this cast unboxes the value and needs the stored
            // value's type to be exactly T. An unknown name throws
            // SettingsPropertyNotFoundException.
            return (T)this[name];
        }

        private void Set(object value, [CallerMemberName] string name = null)
        {
            // The key comes from the calling property's name, as in Get. The value changes only in
            // memory here.
            this[name] = value;
        }
    }
}
