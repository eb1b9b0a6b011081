/*
 * Checks UnitConverters against known factors. Speed input is millimetres, force input newtons and
 * pressure input millibar, each converted to the target unit, and speed also converted back.
 * Pressure takes its target from the saved settings rather than from an argument.
 */
using Audit.Converters;
using EZMetrology.EZAnything.Data;
using Xunit;

namespace Audit.Tests
{
    public class UnitConvertersTests
    {
        /// <summary>
        /// Rows trace the factors: 2500 mm is 2.5 m, and 609.6 mm is 2 feet at 304.8 mm per foot.
        /// </summary>
        [Theory]
        [InlineData(UnitsOfMeasurement.Mm, 250, 250)]
        [InlineData(UnitsOfMeasurement.M, 2500, 2.5)]
        [InlineData(UnitsOfMeasurement.Feet, 609.6, 2)]
        public void SpeedGoesThereAndBack(UnitsOfMeasurement units, double baseValue, double shown)
        {
            // Nine decimal places absorb floating-point rounding in the conversion and its
            // inverse.
            Assert.Equal(shown, UnitConverters.ConvertSpeedUnits(baseValue, units), 9);
            Assert.Equal(baseValue, UnitConverters.SpeedUnitsToBase(shown, units), 9);
        }

        [Fact]
        public void ForceFromNewtons()
        {
            Assert.Equal(10, UnitConverters.ConvertForceUnits(10, UnitsOfMeasurement.Newton));
            // One kilogram-force is 9.80665 N and one pound-force 4.4482216152605 N, so each
            // converts to 1.
            Assert.Equal(1, UnitConverters.ConvertForceUnits(9.80665, UnitsOfMeasurement.KgForce), 9);
            Assert.Equal(1, UnitConverters.ConvertForceUnits(4.4482216152605, UnitsOfMeasurement.LbForce), 9);
        }

        [Fact]
        public void PressureFollowsTheSessionUnits()
        {
            var settings = Properties.Settings.Default;
            // The setting is shared by the whole process, so its value is saved here and restored
            // in finally.
            var before = settings.PressureUnits;
            try
            {
                settings.PressureUnits = UnitsOfMeasurement.Pascal;
                // 2.5 mbar is 250 Pa at 100 Pa per mbar; the mmHg and mmH2O checks use factors of
                // about 0.75006 and 10.197 per mbar.
                Assert.Equal(250, UnitConverters.ConvertPressureUnits(2.5), 9);
                settings.PressureUnits = UnitsOfMeasurement.Mmhg;
                Assert.Equal(1.87515, UnitConverters.ConvertPressureUnits(2.5), 5);
                settings.PressureUnits = UnitsOfMeasurement.MmH2O;
                Assert.Equal(10.197162129779, UnitConverters.ConvertPressureUnits(1), 9);
                settings.PressureUnits = UnitsOfMeasurement.Mbar;
                Assert.Equal(2.5, UnitConverters.ConvertPressureUnits(2.5));
            }
            finally
            {
                settings.PressureUnits = before;
            }
        }

        [Fact]
        public void UnitOutsideTheGroupIsLeftAsItIs()
        {
            // A unit from another group passes through unchanged instead of throwing.
            Assert.Equal(5, UnitConverters.ConvertSpeedUnits(5, UnitsOfMeasurement.Deg));
            Assert.Equal(5, UnitConverters.SpeedUnitsToBase(5, UnitsOfMeasurement.Joule));
            Assert.Equal(5, UnitConverters.ConvertForceUnits(5, UnitsOfMeasurement.Mm));
        }
    }
}
