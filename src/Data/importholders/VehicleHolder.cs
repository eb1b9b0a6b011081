using System;


namespace Audit.Data.importholders
{
    public class VehicleHolder
    {
        public Guid ID;
        public string Name;
        public string Vin;
        public string Description;
        public bool IsActive;
        public string DateCreated;
        public int Age;


        public VehicleHolder()
        {
        }

        /// <summary>
        /// Builds the record from imported text. Text that does not parse throws, as in the other
        /// holders, so a bad row is never taken for a good one.
        /// </summary>
        public VehicleHolder(string id, string name, string vin, string description, string isactive, string datecreated, string age)
        {
            this.ID = new Guid(id);
            this.Name = name;
            this.Vin = vin;
            this.Description = description;
            this.IsActive = Convert.ToBoolean(isactive);
            this.DateCreated = datecreated;
            this.Age = Convert.ToInt32(age);
        }
    }
}
