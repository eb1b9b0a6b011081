/*
 * Checks that the import holders turn rows of strings into typed values: Guids, numbers, booleans
 * and enums by name. Unknown names fall back to defaults, and text that cannot be parsed throws
 * FormatException.
 */
using System;
using Audit.Data.importholders;
using EZMetrology.EZAnything.Data;
using Xunit;

namespace Audit.Tests
{
    public class ImportHolderTests
    {
        private static readonly string Id = Guid.NewGuid().ToString();
        private static readonly string Other = Guid.NewGuid().ToString();

        [Fact]
        public void MeasurementRowBecomesTypedValues()
        {
            // Arguments are positional. Lower-case "true" is read like "True", "PeakPressure" maps
            // to MeasurementType.Pressure, and the empty string yields Guid.Empty for Model_Id.
            var m = new MeasurementHolder(Id, Other, "2020-01-02", "1.5", "2", "Green", "PeakPressure", "True", "False", "true",
                "S1", "EZPressure", "3", "4", Id, "", Other);

            Assert.Equal(new Guid(Id), m.ID);
            Assert.Equal(new Guid(Other), m.CompleteMeasurementID);
            Assert.Equal(1.5, m.RawValue);
            Assert.Equal(LedState.Green, m.Eval);
            Assert.Equal(MeasurementType.Pressure, m.Type);
            Assert.True(m.IsClosed);
            Assert.False(m.IsLowestClosed);
            Assert.True(m.IsAssumedClosed);
            Assert.Equal(DeviceType.EZPressure, m.EZDeviceType);
            Assert.Equal(Guid.Empty, m.Model_Id);
            Assert.Equal(new Guid(Other), m.ToleranceGroup_Id);
        }

        [Fact]
        public void UnknownNamesFallBack()
        {
            var m = new MeasurementHolder();
            // Unknown device names give UNDEFINED, unknown measurement and curve names give Force,
            // and a null LED state gives UNDEFINED rather than throwing.
            Assert.Equal(DeviceType.UNDEFINED, m.ConvertToDeviceType("Speedometer"));
            Assert.Equal(MeasurementType.Force, m.ConvertToMesType("Nothing"));
            Assert.Equal(MeasurementType.Pressure, m.ConvertToMesType(MeasurementType.Pressure.ToString()));
            Assert.Equal(LedState.UNDEFINED, m.ConvertToLedState(null));
            Assert.Equal(CurveType.Speed, new CurveDataHolder(Id, Other, "1", "2", "d", CurveType.Speed.ToString()).Type);
            Assert.Equal(CurveType.Force, new CurveDataHolder().ConvertToType("Other"));
        }

        [Fact]
        public void VehicleAndLocationKeepTheirFlags()
        {
            var v = new VehicleHolder(Id, "Car", "VIN", "d", "True", "today", "3");
            Assert.True(v.IsActive);
            Assert.Equal(3, v.Age);

            // The door text "Right Rear Door" must map to DoorLocation.RightRear.
            var l = new LocationHolder(Id, "Hood", "True", "True", "1", "2", "Right Rear Door", "3", Other);
            Assert.True(l.IsViewed);
            Assert.True(l.IsActive);
            Assert.Equal(DoorLocation.RightRear, l.Door);
            Assert.Equal(new Guid(Other), l.Vehicle_id);
        }

        [Fact]
        public void BadFieldThrows()
        {
            // Each case holds one field that cannot be parsed: "x" in a numeric field, or "yes" in
            // a boolean one in the last case.
            Assert.Throws<FormatException>(() => new LocationHolder(Id, "Hood", "True", "False", "x", "2", "Hood", "3", Other));
            Assert.Throws<FormatException>(() => new VehicleHolder(Id, "Car", "VIN", "d", "True", "today", "x"));
            Assert.Throws<FormatException>(() => new MeasurementHolder(Id, Other, "2020-01-02", "x", "2", "Red", "Speed",
                "True", "False", "False", "S", "EZSpeed", "3", "4", Id, "", ""));
            Assert.Throws<FormatException>(() => new CompleteMeasurementHolder(Id, "yes", "False", "", "", "", "", ""));
        }
    }
}
