// Stand-in for the device maker's device link and barcode scanner (plain stand-in): no device
// answers and no scanner is attached. Searches find nothing, a Wi-Fi device is listed but never
// connects, SetMode and SetUnitsOfMeasurement record their values on the selected devices and
// the other setters store nothing, the commands reach no device, and the events are never raised.
#pragma warning disable CS0067 // events of a device link and scanner that never report
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using EZMetrology.DRM;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;

namespace EZMetrology.EZAnything
{
    public class EZSimpleDevice
    {
        public EZSimpleDevice(ref EZDevice device)
        {
            SerialNumber = device.Serial;
            Type = device.Type;
        }

        public string SerialNumber { get; set; }
        public DeviceType Type { get; set; }
        // The grid and the complete measurements name a device "EZ" + its type without the
        // leading "EZ" + its serial number (MainWindow.UnboundColumns).
        public string Name => $"EZ {Type.ToString().Substring(2)} {SerialNumber}";
        public InitializationStatus Status { get; set; }
        public string ConnectionStatus { get; set; } = "Disconnected";
        public string IpAddress { get; set; }
        public long BluetoothAddress { get; set; }
        public bool IsActive { get; set; }
        public bool SessionActive { get; set; }
        public Location Location { get; set; }
        public DeviceMode Mode { get; set; }
        public UnitsOfMeasurement UnitsOfMeasurement { get; set; }
        public ObservableCollection<Measurement> CurSessionMeasurements { get; } = new ObservableCollection<Measurement>();
    }

    public class Connect : BindableBase
    {
        public Connect(bool syncEnabled, bool supressListeners, bool scanSimulation, bool simulation, int softwareVersion, ProductChecker productChecker)
        {
        }

        public ObservableCollection<EZSimpleDevice> Devices { get; } = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> DevicesConnected { get; } = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> DevicesSelected { get; private set; } = new ObservableCollection<EZSimpleDevice>();

        public event EventHandler<MeasurementEventArgs> Measurement;
        public event NotifyCollectionChangedEventHandler MeasurementsOnCollectionChanged;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<ReadyEventArgs> Ready;
        public event EventHandler<SessionEndEventArgs> SessionEnd;
        public event EventHandler<DownloadDataEventArgs> DataDownloaded;
        public event EventHandler<DownloadDataErrorEventArgs> DataDownloadedError;
        public event EventHandler<DownloadDataReadyArgs> DataDownloadedReady;
        public event EventHandler<CurrentlySendingAndReceivingChangedArgs> CurrentlySendingAndReceivingChanged;

        public Connect Select(EZSimpleDevice device) => Select(new[] { device });

        public Connect Select(IEnumerable<EZSimpleDevice> devices)
        {
            DevicesSelected = new ObservableCollection<EZSimpleDevice>(devices);
            return this;
        }

        public Task SearchForBluetoothDevices() => Task.CompletedTask;

        public void CreateAndConnectToWifiDevice(string ipAddress)
        {
            var device = new EZDevice("", DeviceType.UNDEFINED, 0, ipAddress, null, null, null, null, null, false);
            Devices.Add(new EZSimpleDevice(ref device) { IpAddress = ipAddress });
        }

        public void SavedDevicesLoad(string path)
        {
        }

        public void SavedDevicesRemove(EZSimpleDevice device) => Devices.Remove(device);

        private Connect Set(Action<EZSimpleDevice> set)
        {
            foreach (var device in DevicesSelected)
            {
                set(device);
            }
            return this;
        }

        public Connect SetMode(DeviceMode mode) => Set(d => d.Mode = mode);
        public Connect SetUnitsOfMeasurement(UnitsOfMeasurement units) => Set(d => d.UnitsOfMeasurement = units);
        public Connect SetUpperTolerance(double value) => this;
        public Connect SetLowerTolerance(double value) => this;
        public Connect SetUpperWarning(double value) => this;
        public Connect SetLowerWarning(double value) => this;
        public Connect SetGapTolerance(double value) => this;
        public Connect SetMaxAngle(double value) => this;
        public Connect SetAngleforSpeed(double value) => this;
        public Connect SetRadiusofCurvature(double value) => this;

        // The device does not answer, so a connection attempt leaves it not initialized.
        public Connect ConnectToDevice() => Set(d => d.Status = InitializationStatus.NotInitialized);
        public Connect DisconnectFromDevice(bool silent) => this;
        public Connect ConfigureDevice() => this;
        public Connect SendTolerances(bool silent) => this;
        public Connect SendUpperTolerance() => this;
        public Connect SendGapTolerance() => this;
        public Connect SendMultiUnits(UnitsOfMeasurement speedUnits, UnitsOfMeasurement forceUnits) => this;
        public Connect DisplayDoors(DoorLocation door) => this;
        public Connect ActivateDoor(DoorLocation door) => this;
        public Connect SendVehicle(DoorLocation door, DoorLocation location) => this;
        public Connect StartSession() => this;
        public Connect EndSession() => this;
        public Connect DownloadForceData() => this;
        public Connect DownloadGyroData() => this;
        public Connect DownloadPressureData() => this;
        public Connect DownloadManualData() => this;
        public Connect DeviceInfo() => this;
    }

    public class MeasurementEventArgs : EventArgs
    {
    }

    public class ErrorEventArgs : EventArgs
    {
    }

    public class SessionEndEventArgs : EventArgs
    {
    }

    public class ReadyEventArgs : EventArgs
    {
        public EZSimpleDevice Device { get; set; }
        public ReadyType Type { get; set; }
    }

    public class DownloadDataEventArgs : EventArgs
    {
        public ObservableCollection<CurveData> Data { get; set; }
    }

    public class DownloadDataErrorEventArgs : EventArgs
    {
        public EZSimpleDevice Device { get; set; }
        public string MessageType { get; set; }
    }

    public class DownloadDataReadyArgs : EventArgs
    {
    }

    public class CurrentlySendingAndReceivingChangedArgs : EventArgs
    {
    }
}

namespace EZMetrology.BarcodeInput.Scanner
{
    public class MotorolaBarcodeScanner
    {
        private MotorolaBarcodeScanner()
        {
        }

        public static IReadOnlyList<MotorolaBarcodeScanner> Scanners { get; } = new MotorolaBarcodeScanner[0];

        public event EventHandler<BarcodeReceivedEventArgs> OnBarCodeReceived;
    }

    public class BarcodeReceivedEventArgs : EventArgs
    {
        public string Barcode { get; set; }
    }
}
