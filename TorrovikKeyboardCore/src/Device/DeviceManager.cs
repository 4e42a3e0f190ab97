/*
 * Keeps one shared list of keyboard devices, refreshes it by enumerating HID devices with a fixed
 * vendor and product ID, and reports the differences through the Changed event. Search waits,
 * opens each found device to read its product name, serial number, map name and firmware, closes
 * it, then compares the results with the previous list before replacing it. Clear reports every
 * known device as removed. SetActiveDevice only finds devices that are in the current list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrovik.DfuWinUsb;
using System.Threading.Tasks;

namespace Torrovik.Keyboard.Core.Device
{
    public class DeviceManager
    {
        /// <summary>
        /// Created on first read of Instance; the private constructor leaves Instance as the only
        /// way to get one.
        /// </summary>
        private static DeviceManager instance = null;
        private List<Device> _devices = new List<Device>();

        private DeviceManager()
        {
        }

        public event EventHandler<DeviceChangeEventArgs> Changed;

        public static DeviceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DeviceManager();
                }

                return instance;
            }
        }
        public Device ActiveDevice { get; set; }

        public Device SetActiveDevice(string path)
        {
            // Sets ActiveDevice to null when no listed device has that path; Search and Clear do
            // not update ActiveDevice.
            ActiveDevice = _devices.Where(x => x.Path == path).FirstOrDefault();
            return ActiveDevice;
        }

        public void Clear()
        {
            DeviceChangeEventArgs args = new DeviceChangeEventArgs();
            args.Added = new List<Device>();
            // Copied before the list is cleared, so Removed still holds the devices.
            args.Removed = _devices.ToList();
            _devices.Clear();
            Changed?.Invoke(this, args);
        }

        /// <summary>
        /// Callers cannot await this; the outcome arrives only through Changed or the message box.
        /// </summary>
        public async void Search(int msWaitBeforeSearch)
        {
            DebugLog.Log("Start search for USB HID Device 0x173E 0x005A");
            await Task.Delay(msWaitBeforeSearch);
            DebugLog.Log("After await");
            try
            {
                IList<Device> foundDevices = Device.FindDevices(0x173E, 0x005A, 1);
                foreach (var device in foundDevices)
                {
                    device.Open();
                    try
                    {
                        device.ProductName = device.GetProductString();
                        device.SerialNumber = device.GetFeatureReportAsString(ReportId.SerialNumber);
                        device.MapName = device.GetFeatureReportAsString(ReportId.MapName);
                        device.Firmware = device.GetFeatureReportAsString(ReportId.FirmwareVersion);
                    }
                    finally
                    {
                        // Closed also when a read fails, before the failure reaches the catch below.
                        device.Close();
                    }

                    DebugLog.Log($"Found HID, serial number {device.SerialNumber}");
                }

                DeviceChangeEventArgs args = new DeviceChangeEventArgs();
                // Old {A,B} and found {B,C} give Added {C} and Removed {A}.
                args.Added = foundDevices.Except(_devices, new DeviceComparer()).ToList();
                args.Removed = _devices.Except(foundDevices, new DeviceComparer()).ToList();

                // The newly found objects replace the old ones even where the comparer calls them
                // equal, so the list keeps the freshly read values.
                _devices.Clear();
                _devices.AddRange(foundDevices);
                Changed?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                // On failure the list stays unchanged and Changed is not raised.
                DebugLog.Log(ex.ToString());
                System.Windows.Forms.MessageBox.Show($"Failed to search for devices: {ex.GetBaseException().Message}");
            }
        }
    }
}
