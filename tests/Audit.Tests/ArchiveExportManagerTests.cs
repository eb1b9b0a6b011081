/*
 * Checks that a vehicle whose text holds commas and quotes survives export to CSV and a read back
 * through the importer. The exporter gets its path and one vehicle by reflection, the file is
 * packed into an in-memory zip, and the importer's private row reader parses it.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Audit.Data;
using EZMetrology.EZAnything.Data.Models;
using Xunit;

namespace Audit.Tests
{
    public class ArchiveExportManagerTests
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        [Fact]
        public void TextWithCommasAndQuotesKeepsItsColumn()
        {
            var file = Path.GetTempFileName();
            // The temporary file is deleted so the export starts at a path with no file on it.
            File.Delete(file);
            var export = new ArchiveExportManager();
            typeof(ArchiveExportManager).GetField("vehiclespath", Hidden).SetValue(export, file);
            typeof(ArchiveExportManager).GetField("AllSelectedVehicles", Hidden).SetValue(export,
                new List<Vehicle> { new Vehicle("Car, red", "VIN", "the \"long\" one") { DateCreated = "today", Age = 3 } });
            export.CreateVehiclesCSV();

            var archive = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable after this archive is disposed, and
            // disposing it first writes the zip directory that the read below needs.
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry("Vehicles.csv").Open())
            using (var csv = File.OpenRead(file))
                csv.CopyTo(entry);
            File.Delete(file);
            List<string[]> rows;
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Read))
                rows = (List<string[]>)typeof(ArchiveImportManager).GetMethod("ReadRows", Hidden).Invoke(null, new object[] { zip, "Vehicles.csv" });

            // The assertion ignores the row's first field and expects "False" as the fourth, a
            // value not set on the vehicle above.
            Assert.Equal(new[] { "Car, red", "VIN", "the \"long\" one", "False", "today", "3" }, rows[0].Skip(1));
        }
    }
}
