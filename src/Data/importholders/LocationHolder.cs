using System;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;

namespace Audit.Data.importholders
{
    public class LocationHolder
    {
        public Guid ID;
        public string Name;
        public bool IsViewed;
        public bool IsActive;
        public double LowestClosedSpeed;
        public double LowestClosedEnergy;
        public DoorLocation Door;
        public double KinecticGapEnergy;
        public Guid Vehicle_id;

        public LocationHolder()
        {
        }

        /// <summary>
        /// Builds the record from imported text. Text that does not parse throws, as in the other
        /// holders, so a bad row is never taken for a good one.
        /// </summary>
        public LocationHolder(string id, string name, string isviewd,string isactive, string lowestclosedspeed, string lowestclosedenergy, string door, string kineectedgapenergy, string vehicleid)
        {
            this.ID = new Guid(id);
            this.Name = name;
            this.IsViewed = Convert.ToBoolean(isviewd);
            this.IsActive = Convert.ToBoolean(isactive);
            this.LowestClosedSpeed =  Convert.ToDouble(lowestclosedspeed);
            this.LowestClosedEnergy = Convert.ToDouble(lowestclosedenergy);
            this.Door = ConvertDoorLocation(door);
            this.KinecticGapEnergy = Convert.ToDouble(kineectedgapenergy);
            this.Vehicle_id = new Guid(vehicleid);
        }

        /// <summary>
        /// Only these six exact texts are recognised. Any other text, a different casing or null
        /// gives None.
        /// </summary>
        private DoorLocation ConvertDoorLocation(string door)
        {
            DoorLocation location = DoorLocation.None;
            if (door == "Left Front Door")
            {
                location = DoorLocation.LeftFront;
            }
            else if (door == "Left Rear Door")
            {
                location = DoorLocation.LeftRear;
            }
            else if (door == "Right Front Door")
            {
                location = DoorLocation.RightFront;
            }
            else if (door == "Right Rear Door")
            {
                location = DoorLocation.RightRear;
            }
            else if (door == "Hood")
            {
                location = DoorLocation.Hood;
            }
            else if (door == "Trunk")
            {
                location = DoorLocation.Trunk;
            }
            return location;

        }
    }
}
