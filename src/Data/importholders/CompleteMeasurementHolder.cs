/*
 * Holds one complete-measurement record read from imported text. The constructor turns the ID into
 * a Guid and the two flags into booleans, and keeps the other fields as strings, including the
 * timestamp.
 */
using System;

namespace Audit.Data.importholders
{
    public class CompleteMeasurementHolder
    {
        public Guid ID;
        public Boolean HasCurve;
        public Boolean ShowCurve;
        public string Vin;
        public string Description;
        public string Location;
        public string Vehicle;
        public string TimeStamp;

        public CompleteMeasurementHolder()
        {
        }
        public CompleteMeasurementHolder(string id, string hascurve, string showcurve, string vin, string description, string location, string vehicle, string timestamp)
        {
            this.ID = new Guid(id);
            // Convert.ToBoolean accepts "True" or "False" in any casing; null gives false, and any
            // other text throws.
            this.HasCurve = Convert.ToBoolean(hascurve);
            this.ShowCurve = Convert.ToBoolean(showcurve);
            this.Vin = vin;
            this.Description = description;
            this.Location = location;
            this.Vehicle = vehicle;
            this.TimeStamp = timestamp;
        }
    }
}
