using System;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;

namespace Audit.Data.importholders
{
    public class MeasurementHolder
    {
      

        public Guid ID;
        public Guid CompleteMeasurementID;
        public DateTime Timestamp;
        public Double RawValue;
        public Double RawAverage;
        public LedState Eval;
        public MeasurementType Type;
        public Boolean IsClosed;
        public Boolean IsLowestClosed;
        public Boolean IsAssumedClosed;
        public string EZDeviceSerial;
        public DeviceType EZDeviceType;
        public Double RawHighestUnclosed;
        public Double RawLowestClosed;
        public Guid LocationId;
        public Guid Model_Id;
        public Guid ToleranceGroup_Id;

        public MeasurementHolder()
        {
        }
        /// <summary>
        /// As in the other holders, nothing is caught here, so one bad field makes the whole
        /// constructor throw. The timestamp and all doubles are parsed with the current culture.
        /// </summary>
        public MeasurementHolder(string id, string cmid, string time, string rawvalue, string rawave, string eval, string type,
                                                string isclosed, string islowestclosed, string isassumedclosed, string ezdeviceserial, string ezdevicetype, string rawhighunclosed,
                                                string rawlowestclosed, string locationid, string modelid, string tolid)
        {

            this.ID = new Guid(id);
            this.CompleteMeasurementID = new Guid(cmid);
            // A null time gives DateTime.MinValue instead of throwing.
            this.Timestamp = Convert.ToDateTime(time);
            this.RawValue = Convert.ToDouble(rawvalue);
            this.RawAverage = Convert.ToDouble(rawave);
            this.Eval = ConvertToLedState(eval);
            this.Type = ConvertToMesType(type);
            this.IsClosed = Convert.ToBoolean(isclosed);
            this.IsLowestClosed = Convert.ToBoolean(islowestclosed);
            this.IsAssumedClosed = Convert.ToBoolean(isassumedclosed);
            this.EZDeviceSerial = ezdeviceserial;
            this.EZDeviceType = ConvertToDeviceType(ezdevicetype);
            this.RawHighestUnclosed = Convert.ToDouble(rawhighunclosed);
            this.RawLowestClosed = Convert.ToDouble(rawlowestclosed);
            this.LocationId = new Guid(locationid);
            // An empty model or tolerance group id is allowed and leaves that Guid empty. Null is
            // not equal to "", so a null id reaches new Guid and throws.
            if (modelid != "")
                this.Model_Id = new Guid(modelid);
            if (tolid != "")
                this.ToleranceGroup_Id = new Guid(tolid);
        }

        /// <summary>
        /// Names must match exactly. Anything else gives UNDEFINED, which ParseDevices in
        /// DeviceConnectionManager sorts into no list.
        /// </summary>
        public DeviceType ConvertToDeviceType(string type)
        {
            switch (type)
            {
                case "EZEnergy":
                    return DeviceType.EZEnergy;
                   
                case "EZKinetic":
                    return DeviceType.EZKinetic;
                case "EZPressure":
                    return DeviceType.EZPressure;
                   
                case "EZSpeed":
                    return DeviceType.EZSpeed;
                   
               
            }
            return DeviceType.UNDEFINED;
        }

        /// <summary>
        /// An enum name (or number), as DBConversion and the archive export write it, is read
        /// first. Two other names are known: "PeakPressure" maps to Pressure and "TimeDifference"
        /// maps to Time. An unknown name falls back to Force, so it cannot be told apart from a
        /// real Force entry.
        /// </summary>
        public MeasurementType ConvertToMesType(string type)
        {
            if (Enum.TryParse(type, out MeasurementType mesType))
                return mesType;
            switch (type)
            {
                case "PeakPressure":
                    return MeasurementType.Pressure;
                case "TimeDifference":
                    return MeasurementType.Time;
            }
            return MeasurementType.Force;
        }

        /// <summary>
        /// Unknown or null text gives UNDEFINED, not a colour.
        /// </summary>
        public LedState ConvertToLedState(string state)
        {
            switch (state)
            {
                case "Red":
                    return LedState.Red;
                case "Green":
                    return LedState.Green;
                case "Yellow":
                    return LedState.Yellow;
                case "All":
                    return LedState.All;
            }

            return LedState.UNDEFINED;
        }


    }
}
