using System.Collections.ObjectModel;
using System.Data.Entity;
using EZMetrology.EZAnything.Data.Models;

namespace Audit.Data
{
    /// <summary>
    /// The view models' copy of a vehicle, kept beside the tracked one with the same Id.
    /// </summary>
    public class ExpVehicle : Vehicle
    {
        public ExpVehicle(string name, string vin, string description) : base(name, vin, description)
        {
        }

        /// <summary>
        /// A new ExpLocation passes its Vehicle before it has one, so vehicle may be null.
        /// </summary>
        public ExpVehicle(Vehicle vehicle) : base(vehicle?.Name, vehicle?.Vin, vehicle?.Description)
        {
            if (vehicle != null)
            {
                Id = vehicle.Id;
                IsActive = vehicle.IsActive;
                Age = vehicle.Age;
                DateCreated = vehicle.DateCreated;
            }
        }

        /// <summary>
        /// Copies only the vehicles already in Local, so Load must have run.
        /// </summary>
        public static ObservableCollection<ExpVehicle> ConvertToExpVehicles(DbSet<Vehicle> vehicles)
        {
            var expVehicles = new ObservableCollection<ExpVehicle>();
            foreach (var vehicle in vehicles.Local)
            {
                expVehicles.Add(new ExpVehicle(vehicle));
            }
            return expVehicles;
        }
    }
}
