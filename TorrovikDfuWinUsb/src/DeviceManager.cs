/*
 * Finds WinUSB devices registered under one fixed device-interface GUID and wraps each of them in
 * a Device. Find rebuilds the list on every call. While doing so it briefly opens each device,
 * reads its manufacturer, product and serial strings, and stores either
 * "manufacturer/product/serial" or an error text in the device's Tag. GetMyString then returns
 * that text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WinUsbNet;

namespace Torrovik.DfuWinUsb
{
    public class DeviceManager
    {
        private const string StrGuidDefault = "01105872-bf45-43be-8b67-3c0f2b8cf0d9";

        public List<Device> Devices { get; set; }

        // find all devices connected
        public void Find()
        {
            Devices = new List<Device>();

            var guid = new Guid(StrGuidDefault);
            var mgr = new WinUsbManager(guid);

            foreach (var dev in mgr.UsbDevices)
            {
                Devices.Add(new Device(dev.DeviceName, dev));
                GetDeviceName(dev);
            }
        }

        private string GetStringDescriptor(UsbDevice dev, int iString)
        {
            // String index 0 means the device has no such string, so no request is sent and the
            // result is empty.
            if (iString != 0)
            {
                var data = dev.ControlRead(0x00, 0x06, (ushort)(iString | 0x0300), 0x0409, 0xff);
                if (data.Length >= 4)
                {
                    // Decodes data[0] - 2 bytes of UTF-16 text that follow the 2-byte header.
                    return Encoding.Unicode.GetString(data, 2, data[0] - 2);
                }
            }
            return string.Empty;
        }
        private void GetDeviceName(UsbDevice dev)
        {
            try
            {
                dev.Open();

                // device descriptor
                var data = dev.ControlRead(0x00, 0x06, 0x0100, 0x0000, 0x12);

                // Offsets 14, 15 and 16 of the device descriptor hold the string indices.
                var s = GetStringDescriptor(dev, data[14]);     // manufacturer strings
                s += "/" + GetStringDescriptor(dev, data[15]);  // product strings
                s += "/" + GetStringDescriptor(dev, data[16]);  // serial number strings

                dev.Tag = s;
            }
            catch (Exception ex)
            {
                dev.Tag = "Can't open: " + ex.Message;
            }

            // Runs after both success and failure, so the device is left closed either way.
            dev.Close();
            dev.GetMyString = delegate (UsbDevice device)
            {
                return (device.Tag as string);
            };
        }
    }
}
