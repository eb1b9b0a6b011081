using System;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;

namespace Audit.Data.importholders
{
    public class CurveDataHolder
    {
        public Guid ID;
        public Guid CMID;
        public double RawValue;
        public double Time;
        public string DeviceName;
        public CurveType Type;

        public CurveDataHolder()
        {
        }
        /// <summary>
        /// Both numbers are parsed with the current culture, so the decimal separator must match
        /// the machine settings. Text that does not parse throws.
        /// </summary>
        public CurveDataHolder(string id, string cmid, string rawvalue, string time,string devicename, string type)
        {
            this.ID = new Guid(id);
            this.CMID = new Guid(cmid);
            this.RawValue = Convert.ToDouble(rawvalue);
            this.Time = Convert.ToDouble(time);
            this.DeviceName = devicename;
            this.Type = ConvertToType(type);
        }
        
        /// <summary>
        /// Reads an enum name (or number), as DBConversion and the archive export write it.
        /// Matching is case-sensitive. Any other name, including null, falls back to Force.
        /// </summary>
        public CurveType ConvertToType(string type)
        {
            return Enum.TryParse(type, out CurveType curveType) ? curveType : CurveType.Force;
        }

    }
}
