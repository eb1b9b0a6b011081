/*
 * Exercises DBConversion's private reading methods against a fake connection backed by a DataSet.
 * Each test builds tables with string columns. Read invokes a named method by reflection with a
 * select statement, the connection and an empty list, and returns that list once the method has
 * filled it. The fake command remembers the last reader it opened, so reading a second table fails
 * if the first reader was left open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Audit.Data;
using Audit.Data.importholders;
using EZMetrology.EZAnything.Data;
using Xunit;

namespace Audit.Tests
{
    public class DBConversionTests
    {
        /// <summary>
        /// An old database held in a DataSet. Like SQL Server without MARS, it refuses a command
        /// while a reader is still open; a table it lacks throws.
        /// </summary>
        private class OldDatabase : DbConnection
        {
            public readonly DataSet Data = new DataSet();
            /// <summary>
            /// Last reader handed out on this connection; the command checks it before opening
            /// another.
            /// </summary>
            public DbDataReader Reader;
            public override string ConnectionString { get; set; }
            public override string Database => "";
            public override string DataSource => "";
            public override string ServerVersion => "";
            public override ConnectionState State => ConnectionState.Open;
            public override void ChangeDatabase(string databaseName) { }
            public override void Close() { }
            public override void Open() { }
            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
            protected override DbCommand CreateDbCommand() => new Command { Connection = this };
        }

        private class Command : DbCommand
        {
            public override string CommandText { get; set; }
            public override int CommandTimeout { get; set; }
            public override CommandType CommandType { get; set; }
            public override bool DesignTimeVisible { get; set; }
            public override UpdateRowSource UpdatedRowSource { get; set; }
            protected override DbConnection DbConnection { get; set; }
            protected override DbParameterCollection DbParameterCollection => throw new NotSupportedException();
            protected override DbTransaction DbTransaction { get; set; }
            public override void Cancel() { }
            public override int ExecuteNonQuery() => throw new NotSupportedException();
            public override object ExecuteScalar() => throw new NotSupportedException();
            public override void Prepare() { }
            protected override DbParameter CreateDbParameter() => throw new NotSupportedException();

            /// <summary>
            /// Opens a reader on the table named by the last space-separated word of the command
            /// text, so "Select * from Vehicles" reads Vehicles, and stores that reader on the
            /// connection.
            /// </summary>
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                var db = (OldDatabase)Connection;
                if (db.Reader != null && !db.Reader.IsClosed)
                    throw new InvalidOperationException("There is already an open DataReader associated with this Connection.");
                return db.Reader = db.Data.Tables[CommandText.Split(' ').Last()].CreateDataReader();
            }
        }

        private static List<T> Read<T>(string method, OldDatabase db, string table)
        {
            // The object is created without running any constructor, so only the reading method
            // under test does work.
            var conversion = FormatterServices.GetUninitializedObject(typeof(DBConversion));
            var args = new object[] { "Select * from " + table, db, new List<T>() };
            typeof(DBConversion).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(conversion, args);
            // The method fills the list it was given, so the third argument holds the read rows
            // afterwards.
            return (List<T>)args[2];
        }

        private static DataTable Table(OldDatabase db, string name, params string[] columns)
        {
            // Columns added without a type default to string, so every cell is text as in the old
            // database.
            var table = db.Data.Tables.Add(name);
            foreach (var column in columns)
                table.Columns.Add(column);
            return table;
        }

        [Fact]
        public void TablesAreReadOneAfterAnother()
        {
            var db = new OldDatabase();
            var vehicle = Guid.NewGuid().ToString();
            Table(db, "Vehicles", "Id", "Name").Rows.Add(vehicle, "Car");
            Table(db, "Locations", "Name", "Vehicle_Id").Rows.Add("Hood", vehicle);

            // Reading Locations right after Vehicles throws if CreateSqlVeh left its reader open;
            // the Vehicle_Id text must come back as the same Guid.
            Assert.Equal("Car", Read<VehicleHolder>("CreateSqlVeh", db, "Vehicles").Single().Name);
            Assert.Equal(new Guid(vehicle), Read<LocationHolder>("CreateSqlLoc", db, "Locations").Single().Vehicle_id);
        }

        [Fact]
        public void MeasurementWithoutDeviceTypeIsUndefined()
        {
            var db = new OldDatabase();
            // The table has no device type column at all, and the test expects the holder to fall
            // back to UNDEFINED.
            Table(db, "Measurements", "Id", "Device_Id").Rows.Add(Guid.NewGuid().ToString(), "1");

            Assert.Equal(DeviceType.UNDEFINED, Read<MeasurementHolder>("CreateSqlMeas", db, "Measurements").Single().EZDeviceType);
        }
    }
}
