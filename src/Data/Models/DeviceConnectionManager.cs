using System;
using System.Collections.ObjectModel;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;

namespace Audit.Data.Models
{
    public class DeviceConnectionManager : BindableBase
    {

        public ObservableCollection<EZSimpleDevice> Devices = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> SpeedList = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> EnergyList = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> PressureList = new ObservableCollection<EZSimpleDevice>();

        public DeviceConnectionManager()
        {
        }

        /// <summary>
        /// An empty collection is ignored, so the current Devices and the three sorted lists stay
        /// as they are.
        /// </summary>
        public void SetDeviceList(ObservableCollection<EZSimpleDevice> devices)
        {
            if (devices.Count != 0)
            {
                // The caller's collection is kept by reference, not copied, so later changes to it
                // show in Devices.
                Devices = devices;
                ParseDevices();
            }
        }

        /// <summary>
        /// Devices of any other type, such as EZKinetic or UNDEFINED, are left out of all three
        /// lists. The lists are emptied first, so they hold only the current Devices.
        /// </summary>
        public void ParseDevices()
        {
            SpeedList.Clear();
            EnergyList.Clear();
            PressureList.Clear();
            foreach (EZSimpleDevice d in Devices)
            {
                // Depending on the device type, store the device in the respective list
                if (d.Type == DeviceType.EZSpeed)
                {
                    SpeedList.Add(d);
                    continue;
                }
                if (d.Type == DeviceType.EZEnergy)
                {
                    EnergyList.Add(d);
                    continue;
                }
                if (d.Type == DeviceType.EZPressure)
                {
                    PressureList.Add(d);
                    continue;
                }
            }
        }

        /// <summary>
        /// These return the live collections, so anything bound to them sees devices added later.
        /// </summary>
        public ObservableCollection<EZSimpleDevice> GetSpeedCollection()
        {
            return SpeedList;
        }

        public ObservableCollection<EZSimpleDevice> GetEnergyCollection()
        {
            return EnergyList;
        }

        public ObservableCollection<EZSimpleDevice> GetPressureList()
        {
            return PressureList;
        }

    }
}
