/*
 * Keeps one interface descriptor copied out of the configuration buffer and asks the parent Device
 * for its string descriptor when Description is called. A closed device is opened for that read
 * and closed again, while an already open device is left open.
 */
using System;

namespace Torrovik.DfuWinUsb
{
    public class UsbInterface
    {
        private Device _parent;
        private InterfaceDescriptor _descriptor;

        public UsbInterface(Device parent, IntPtr intPtr)
        {
            _parent = parent;
            _descriptor = System.Runtime.InteropServices.Marshal.PtrToStructure<InterfaceDescriptor>(intPtr);        
        }

        /// <summary>
        /// Matches the 9-byte standard interface descriptor, whose last byte is the string index.
        /// </summary>
        private struct InterfaceDescriptor
        {
            public Byte Length;
            public Byte Type;
            public Byte Interface;
            public Byte AlternateSetting;
            public Byte Endpoints;
            public Byte Class;
            public Byte SubClass;
            public Byte Protocol;
            public Byte StringDescriptorIndex;
        }

        public string Description()
        {
            var description = string.Empty;

            if (_parent.IsOpen)
            {
                description = _parent.StringDescriptor(_descriptor.StringDescriptorIndex);
            }
            else
            {
                _parent.Open();
                description = _parent.StringDescriptor(_descriptor.StringDescriptorIndex);
                _parent.Close();
            }

            return description;
        }
    }
}
