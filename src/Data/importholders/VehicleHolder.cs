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

        public VehicleHolder(string id, string name, string vin, string description, string isactive, string datecreated, string age)
        {
            // Any parse failure is swallowed. A bad age, for example, leaves Age at 0 while the
            // earlier fields stay set.
            try
            {
                this.ID = new Guid(id);
                this.Name = name;
                this.Vin = vin;
                this.Description = description;
                this.IsActive = Convert.ToBoolean(isactive);
                this.DateCreated = datecreated;
                this.Age = Convert.ToInt32(age);
            }
            catch
            {

            }
        }
    }
}
