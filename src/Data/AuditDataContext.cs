/*
 * Opens the application's Entity Framework database through the connection string named "Database"
 * and chooses how it is initialized. The constructor first registers create-if-missing. It
 * switches to drop-and-recreate when the stored model cannot be checked. If initialization still
 * throws, it copies data.mdf into a DBArchive folder, deletes the database and lets a second
 * instance recreate it. NewDatabase reports whether either fallback ran. OnModelCreating keeps the
 * listed types and properties out of the mapped schema, so they exist only in memory.
 */
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using System;
using System.Data.Entity;
using System.IO;

namespace Audit.Data
{
   public class AuditDataContext : DbContext
    {
        /// <summary>
        /// Set to true when the constructor switches to drop-and-recreate or deletes the database,
        /// so callers can tell that earlier stored data may be gone.
        /// </summary>
        public bool NewDatabase = false;
        public DbSet<EZDevice> EZDevices { get; set; }
        public DbSet<Measurement> Measurements { get; set; }
        public DbSet<Vehicle> Vehicles { get; set; }
        public DbSet<Location> Locations { get; set; }
        public DbSet<CurveData> CurveData { get; set; }
        public DbSet<CompleteMeasurement> CompleteMeasurements { get; set; }


        public AuditDataContext(string filepath) : base("Database")
        {
            try
            {
                // SetInitializer is static per context type, so this choice applies to every later
                // instance, including the one built in the outer catch below.
                Database.SetInitializer<AuditDataContext>(new CreateDatabaseIfNotExists<AuditDataContext>());

                try
                {
                    // Passing true makes the check throw when the database holds no model metadata
                    // instead of returning quietly; any exception from the check selects the
                    // fallback initializer.
                    Database.CompatibleWithModel(true);
                }
                catch (Exception ex)
                {
                    NewDatabase = true;
                    // Replaces the create-if-missing initializer, so the database is dropped and
                    // rebuilt only if its model differs from this context's model.
                    Database.SetInitializer<AuditDataContext>(new DropCreateDatabaseIfModelChanges<AuditDataContext>());
                }

                // Runs whichever initializer is registered at this point; false means it is
                // skipped if initialization for this context type has already completed.
                this.Database.Initialize(false);
            }
            catch (Exception ex)
            {
                // The copy is taken before the delete, so the old database file survives the reset
                // in the archive folder.
                var source = Path.Combine(EZMetrology.Data.Settings.AppFullPath, "data.mdf");
                Directory.CreateDirectory(Path.Combine(EZMetrology.Data.Settings.AppFullPath, "DBArchive"));

                // The name is "data" followed by the current local time as a Windows file time, a
                // long tick count, which gives each archive a distinct name.
                var destination = Path.Combine(EZMetrology.Data.Settings.AppFullPath, "DBArchive", "data" + DateTime.Now.ToFileTime() + ".mdf");
                File.Copy(source, destination);

                this.Database.Delete();

                // A separate instance runs initialization again against the deleted database,
                // recreating it, and is then disposed.
                new AuditDataContext(filepath).Dispose();
                // Marked on this instance even though a second instance did the recreation, since
                // the database it now opens is fresh.
                NewDatabase = true;
            }
        }

        /// <summary>
        /// Ignored types and properties get no table or column, so values set on them are neither
        /// saved nor loaded.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Ignoring a type stops Entity Framework from mapping it as an entity, even when a
            // mapped class refers to it.
            modelBuilder.Ignore<System.Threading.SynchronizationContext>();
            modelBuilder.Ignore<EZSimpleDevice>();
            modelBuilder.Ignore<EZDevice>();
            // Image, custom, mode, radius and unit properties of Model stay in memory only.
            modelBuilder.Entity<Model>().Ignore(m => m.HoodImage);
            modelBuilder.Entity<Model>().Ignore(m => m.TrunkImage);
            modelBuilder.Entity<Model>().Ignore(m => m.LHFRImage);
            modelBuilder.Entity<Model>().Ignore(m => m.RHFRImage);
            modelBuilder.Entity<Model>().Ignore(m => m.LHRRImage);
            modelBuilder.Entity<Model>().Ignore(m => m.RHRRImage);
            modelBuilder.Entity<Model>().Ignore(m => m.VehicleImage);
            modelBuilder.Entity<Model>().Ignore(m => m.Custom1);
            modelBuilder.Entity<Model>().Ignore(m => m.Custom2);
            modelBuilder.Entity<Model>().Ignore(m => m.Custom3);
            modelBuilder.Entity<Model>().Ignore(m => m.LHFRRadius);
            modelBuilder.Entity<Model>().Ignore(m => m.LHFRMode);
            modelBuilder.Entity<Model>().Ignore(m => m.LHRRMode);
            modelBuilder.Entity<Model>().Ignore(m => m.LHRRRadius);
            modelBuilder.Entity<Model>().Ignore(m => m.RHFRMode);
            modelBuilder.Entity<Model>().Ignore(m => m.RHFRRadius);
            modelBuilder.Entity<Model>().Ignore(m => m.RHRRMode);
            modelBuilder.Entity<Model>().Ignore(m => m.RHRRRadius);
            modelBuilder.Entity<Model>().Ignore(m => m.TrunkMode);
            modelBuilder.Entity<Model>().Ignore(m => m.TrunkRadius);
            modelBuilder.Entity<Model>().Ignore(m => m.HoodMode);
            modelBuilder.Entity<Model>().Ignore(m => m.HoodRadius);
            modelBuilder.Entity<Model>().Ignore(m => m.SpeedUnit);
            modelBuilder.Entity<Model>().Ignore(m => m.ForceUnit);
            modelBuilder.Entity<Model>().Ignore(m => m.EnergyUnit);
            // The listed properties of CurveData, Measurement, Location and CompleteMeasurement
            // are excluded the same way; removing a line adds a column and so changes the model
            // the constructor checks against.
            modelBuilder.Entity<CurveData>().Ignore(m => m.GraphValue);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Unit);
            modelBuilder.Entity<Measurement>().Ignore(m => m.ForceUnit);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Radius);
            modelBuilder.Entity<Measurement>().Ignore(m => m.SuperRawValue);
            modelBuilder.Entity<Measurement>().Ignore(m => m.LaserDistance);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder1);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder2);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder3);
            modelBuilder.Entity<Location>().Ignore(m => m.IsSelected);
            modelBuilder.Entity<Location>().Ignore(m => m.SpeedGapValue);
            modelBuilder.Entity<Location>().Ignore(m => m.EnergyGapValue);
            modelBuilder.Entity<Location>().Ignore(m => m.LowestClosedSpeedCopy);
            modelBuilder.Entity<Location>().Ignore(m => m.LowestClosedEnergyCopy);
            modelBuilder.Entity<Location>().Ignore(m => m.SpeedGapValueCopy);
            modelBuilder.Entity<Location>().Ignore(m => m.EnergyGapValueCopy);
            modelBuilder.Entity<Location>().Ignore(m => m.TimeStamp);
            modelBuilder.Entity<CompleteMeasurement>().Ignore(m => m.IsClosedString);
            modelBuilder.Entity<CompleteMeasurement>().Ignore(m => m.IsSelected);
            modelBuilder.Entity<CompleteMeasurement>().Ignore(m => m.ClosedStatus);
            modelBuilder.Entity<CompleteMeasurement>().Ignore(m => m.Date);
            modelBuilder.Entity<CompleteMeasurement>().Ignore(m => m.SetImage);
        }
    }
}
