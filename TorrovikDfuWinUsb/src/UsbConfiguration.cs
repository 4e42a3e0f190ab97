/*
 * Parses a raw configuration descriptor block held in unmanaged memory. It reads the 9-byte header
 * into ConfigDescriptor, then walks the descriptors that follow by their length bytes. Each
 * interface descriptor becomes a UsbInterface, and TransferSize is taken from the DFU functional
 * descriptor. All parsing happens in the constructor because the caller frees the buffer as soon
 * as it returns.
 */
using System;
using System.Collections.Generic;

namespace Torrovik.DfuWinUsb
{
    public class UsbConfiguration
    {
        private const byte TypeInterface = 0x04;
        private const byte TypeDfu = 0x21;
        private const byte InterfaceDescriptorLength = 9;
        private const byte DfuDescriptorLength = 7;

        private Device _parent;
        private ConfigDescriptor _descriptor;

        public UInt16 TransferSize { get;set; }
        public IList<UsbInterface> Interfaces { get; set; }
        public byte ConfigurationIndex { get { return _descriptor.ConfigurationIndex; } }
        public ConfigAttributes Attributes { get { return (ConfigAttributes)_descriptor.Attributes; } }
        /// <summary>
        /// bMaxPower is in 2 mA units, so a raw value of 50 gives 100.
        /// </summary>
        public double MaxPower { get { return _descriptor.MaxPower * 2; } }

        [Flags]
        public enum ConfigAttributes : byte
        {
            Reserved = 0x80,
            SelfPowered = 0x40,
            RemoteWakeup = 0x20,
        }

        /// <summary>
        /// Packs into 9 bytes, with TotalLength at offset 2, matching the standard configuration
        /// descriptor header.
        /// </summary>
        private struct ConfigDescriptor
        {
            public Byte Length;
            public Byte Type;
            public UInt16 TotalLength;
            public Byte Interfaces;
            public Byte ConfigurationValue;
            public Byte ConfigurationIndex;
            public Byte Attributes;
            public Byte MaxPower;
        }

        public UsbConfiguration(Device parent, IntPtr buffer, int length)
        {
            Interfaces = new List<UsbInterface>();
            _parent = parent;
            _descriptor = System.Runtime.InteropServices.Marshal.PtrToStructure<ConfigDescriptor>(buffer);

            // Walking starts at the header's own bLength, normally 9, and stops when fewer than 2
            // bytes remain, on a length below 2 (which would never advance), or on a descriptor
            // that runs past the returned data.
            int index = _descriptor.Length;

            while (index + 2 <= length)
            {
                var l = System.Runtime.InteropServices.Marshal.ReadByte(buffer + index);
                var type = System.Runtime.InteropServices.Marshal.ReadByte(buffer + index + 1);

                if (l < 2 || index + l > length)
                    break;

                if (type == TypeInterface && l >= InterfaceDescriptorLength)
                {
                    Interfaces.Add(new UsbInterface(_parent, buffer + index));
                }
                else if (type == TypeDfu && l >= DfuDescriptorLength)
                {
                    // wTransferSize sits at bytes 5 and 6 of the DFU functional descriptor,
                    // little-endian: bytes 00 08 give 0x0800 = 2048. It stays 0 if no such
                    // descriptor appears, and the last one wins if there are several.
                    TransferSize = (UInt16)System.Runtime.InteropServices.Marshal.ReadInt16(buffer + index + 5);
                }

                index += l;
            }
        }
    }
}
