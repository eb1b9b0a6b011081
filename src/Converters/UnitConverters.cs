using EZMetrology.EZAnything.Data;

namespace Audit.Converters
{
    /// <summary>
    /// Converts between the devices' base units and the units the settings panel offers. The base
    /// unit is the first one each selector lists: mm/s for speed, newtons for force and mbar for
    /// pressure. A unit that a group does not list (deg/s needs a radius, for example) leaves the
    /// value as it is.
    /// </summary>
    public static class UnitConverters
    {
        /// <summary>
        /// From mm/s to the given speed unit.
        /// </summary>
        public static double ConvertSpeedUnits(double value, UnitsOfMeasurement units)
        {
            return value / MillimetersPerSecondIn(units);
        }

        /// <summary>
        /// From the given speed unit back to mm/s, the unit sent to the devices.
        /// </summary>
        public static double SpeedUnitsToBase(double value, UnitsOfMeasurement units)
        {
            return value * MillimetersPerSecondIn(units);
        }

        /// <summary>
        /// From newtons to the given force unit.
        /// </summary>
        public static double ConvertForceUnits(double value, UnitsOfMeasurement units)
        {
            switch (units)
            {
                case UnitsOfMeasurement.LbForce:
                    return value / 4.4482216152605;
                case UnitsOfMeasurement.KgForce:
                    return value / 9.80665;
                default:
                    return value;
            }
        }

        /// <summary>
        /// From mbar to the session's pressure unit. The settings are read through
        /// Properties.Settings.Default, the instance App.SessionSettings holds.
        /// </summary>
        public static double ConvertPressureUnits(double value)
        {
            switch (Properties.Settings.Default.PressureUnits)
            {
                case UnitsOfMeasurement.Pascal:
                    return value * 100;
                case UnitsOfMeasurement.Mmhg:
                    return value * 0.75006157584566;
                case UnitsOfMeasurement.MmH2O:
                    return value * 10.197162129779;
                default:
                    return value;
            }
        }

        private static double MillimetersPerSecondIn(UnitsOfMeasurement units)
        {
            switch (units)
            {
                case UnitsOfMeasurement.M:
                    return 1000;
                case UnitsOfMeasurement.Feet:
                    return 304.8;
                default:
                    return 1;
            }
        }
    }
}
