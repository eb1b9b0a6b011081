/*
 * Checks how DeviceConnectionManager sorts a device list into per-type collections. Each test
 * builds bare devices through Device, passes them to SetDeviceList and reads the speed, energy and
 * pressure collections. The tests expect an empty list to keep the previous contents and a
 * non-empty list to replace them.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Audit.Data.Models;
using EZMetrology.EZAnything;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using Xunit;

namespace Audit.Tests
{
    public class DeviceConnectionManagerTests
    {
        private static EZSimpleDevice Device(DeviceType type)
        {
            // Only the type matters here; the other constructor arguments are zero, empty, null or
            // false.
            var device = new EZDevice("1", type, 0, "", null, null, null, null, null, false);
            return new EZSimpleDevice(ref device);
        }

        [Fact]
        public void DevicesAreSortedByType()
        {
            var manager = new DeviceConnectionManager();
            var devices = new ObservableCollection<EZSimpleDevice>
            {
                Device(DeviceType.EZSpeed), Device(DeviceType.EZEnergy), Device(DeviceType.EZPressure),
                Device(DeviceType.EZKinetic), Device(DeviceType.UNDEFINED)
            };

            // Kinetic and undefined devices must land in none of the three checked collections,
            // since each must hold exactly one device.
            manager.SetDeviceList(devices);

            Assert.Equal(DeviceType.EZSpeed, manager.GetSpeedCollection().Single().Type);
            Assert.Equal(DeviceType.EZEnergy, manager.GetEnergyCollection().Single().Type);
            Assert.Equal(DeviceType.EZPressure, manager.GetPressureList().Single().Type);
        }

        [Fact]
        public void EmptyListChangesNothing()
        {
            var manager = new DeviceConnectionManager();
            manager.SetDeviceList(new ObservableCollection<EZSimpleDevice> { Device(DeviceType.EZSpeed) });

            manager.SetDeviceList(new ObservableCollection<EZSimpleDevice>());

            Assert.Single(manager.SpeedList);
        }

        [Fact]
        public void NewListReplacesTheOld()
        {
            var manager = new DeviceConnectionManager();
            var speed = Device(DeviceType.EZSpeed);
            manager.SetDeviceList(new ObservableCollection<EZSimpleDevice> { speed, Device(DeviceType.EZEnergy) });

            // The same speed instance is passed again, so a single entry shows it was not added
            // twice, and the energy list must be cleared.
            manager.SetDeviceList(new ObservableCollection<EZSimpleDevice> { speed });

            Assert.Single(manager.SpeedList);
            Assert.Empty(manager.EnergyList);
        }
    }
}
