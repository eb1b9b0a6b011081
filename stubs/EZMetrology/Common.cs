// Stand-in for the device maker's libraries (working replacement): the log levels, unit
// abbreviations, the data folder, property-change base classes and the bulk collection, written
// from their callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using EZMetrology.EZAnything.Data;

namespace EZMetrology
{
    public enum LogType { Info, Warning, Error, Fatal }

    public static class CollectionExtensions
    {
        // MainViewModel adds downloaded curves to CompleteMeasurement.CurveData this way.
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }
    }

    public static class Utility
    {
        // The texts the settings panel shows in its titles (MainWindow.DeviceUnits) and the grids
        // test for.
        public static string GetUnitAbbrevation(UnitsOfMeasurement unit)
        {
            switch (unit)
            {
                case UnitsOfMeasurement.Mm: return "mm/s";
                case UnitsOfMeasurement.M: return "m/s";
                case UnitsOfMeasurement.Feet: return "ft/s";
                case UnitsOfMeasurement.Deg: return "deg/s";
                case UnitsOfMeasurement.Newton: return "N";
                case UnitsOfMeasurement.LbForce: return "lbs";
                case UnitsOfMeasurement.KgForce: return "kgs";
                case UnitsOfMeasurement.Mbar: return "mbar";
                case UnitsOfMeasurement.Pascal: return "Pa";
                case UnitsOfMeasurement.Mmhg: return "mmHg";
                case UnitsOfMeasurement.MmH2O: return "mmH2O";
                case UnitsOfMeasurement.Joule: return "J";
                default: return "";
            }
        }

        // The program creates data.mdf in this folder before opening the database.
        public static void FixDirectories()
        {
            Directory.CreateDirectory(Data.Settings.AppFullPath);
        }
    }
}

namespace EZMetrology.Data
{
    public static class Settings
    {
        public static string AppFullPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "EZMetrology", "Audit");
    }
}

namespace EZMetrology.Collections
{
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        public BulkObservableCollection()
        {
        }

        public BulkObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Items.Add(item);
            }
            OnReset();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Items.Remove(item);
            }
            OnReset();
        }

        private void OnReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

namespace EZMetrology.EZAnything.Data
{
    public class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ViewModelBase : BindableBase
    {
    }
}
