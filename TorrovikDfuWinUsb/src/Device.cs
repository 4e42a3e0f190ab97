/*
 * Wraps one WinUsbNet device and sends standard USB descriptor requests and DFU class requests
 * over its control endpoint. GetConfigurations reads the device descriptor and the first
 * configuration descriptor, marshals them into structures, and caches a UsbConfiguration; its
 * TransferSize sets the block size that Read uses. The DFU commands go out as class-interface
 * control transfers, with request type 0x21 for writes and 0xA1 for reads. The download-type
 * commands then poll Status until the device leaves DfuDownloadBusy. DefaultConfiguration reads
 * the descriptors on first access, so the underlying device must be usable by then.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using WinUsbNet;

namespace Torrovik.DfuWinUsb
{
    public enum ProgressStage
    {
        Erase,
        Write,
        Verify
    }

    /// <summary>
    /// Mirrors the 18-byte standard device descriptor in field order, with no padding: the ushorts
    /// fall on offsets 2, 8, 10 and 12, so Marshal.SizeOf gives 18 and GetConfigurations can
    /// marshal the raw bytes straight in.
    /// </summary>
    struct DeviceDescriptor
    {
        public byte Length;
        public byte Type;
        public ushort SpecificationRelease;
        public byte Class;
        public byte SubClass;
        public byte Protocol;
        public byte MaxPacketSize;
        public ushort VendorId;
        public ushort ProductId;
        public ushort DeviceRelease;
        public byte ManufacturerIndex;
        public byte ProductIndex;
        public byte SerialIndex;
        public byte Configurations;
    }

    public class Device
    {
        /// <summary>
        /// Null until GetConfigurations has read the device descriptor; until then VendorId and
        /// ProductId return 0.
        /// </summary>
        internal DeviceDescriptor? Descriptor { get; set; }
        public IList<UsbConfiguration> Configurations { get; set; }

        // default configuration contains the supported transfer buffer size which was a pain to find
        public UsbConfiguration DefaultConfiguration
        {
            get
            {
                // First access triggers the descriptor reads, and GetConfigurations builds at most
                // one entry, from configuration descriptor index 0.
                if (Configurations == null)
                    GetConfigurations();

                return Configurations.FirstOrDefault();
            }
        }

        public UInt16 VendorId
        {
            get
            {
                if (Descriptor == null)
                    return 0;
                else
                    return Descriptor.Value.VendorId;
            }
        }

        public UInt16 ProductId
        {
            get
            {
                if (Descriptor == null)
                    return 0;
                else
                    return Descriptor.Value.ProductId;
            }
        }

        private string _devicePath;
        private UsbDevice _dev;
        private SafeFileHandle _handle;

        /// <summary>
        /// No I/O happens here; the device is opened later through Open.
        /// </summary>
        internal Device(string devicePath, UsbDevice dev)
        {
            _devicePath = devicePath;
            _dev = dev;
        }

        internal bool IsOpen 
        { 
            get { return _dev.IsOpen; }
        }

        /// <summary>
        /// Opens only when closed and reports the state afterwards, so repeated calls are harmless.
        /// </summary>
        internal bool Open()
        {
            if (!IsOpen)
                _dev.Open();

            return _dev.IsOpen;
        }

        internal void Close()
        {
            _dev.Close();
        }

        internal string StringDescriptor(byte index)
        {
            var lang = (ushort)0x0409;
                
            // GET_DESCRIPTOR (request 6) with descriptor type 3 (string) in the high byte of
            // wValue and the index in the low byte, language 0x0409, reading up to 255 bytes.
            var data = _dev.ControlRead(0x00, 0x06, (ushort)(0x0300 | index), lang, 0xff);
            if (data[1] != 0x3)
                return "";

            // Byte 0 is the total length including the 2-byte header, and the text is UTF-16, so
            // the character count is (bLength - 2) / 2. It is clamped to what actually arrived:
            // bLength 18 gives 8 characters, but if only 10 bytes came back it gives 4.
            var length = (data[0] - 2) / 2;
            if (length > (data.Count() - 2) / 2)
                length = (data.Count() - 2) / 2;

            return Encoding.Unicode.GetString(data, 2, length * 2);
        }

        public IList<UsbConfiguration> GetConfigurations()
        {
            // Results are cached once every descriptor is read, so a failed read is tried again.
            if (Configurations != null)
                return Configurations;

            var configurations = new List<UsbConfiguration>();

             
            // device descriptor
            var data = _dev.ControlRead(0x00, 0x06, 0x0100, 0x0000, 0x12);

            var p = IntPtr.Zero;

            try
            {
                // The size is 18, so the first 18 bytes of the reply are copied; a shorter reply
                // makes Marshal.Copy throw before Descriptor is set.
                var size = Marshal.SizeOf(typeof(DeviceDescriptor));
                p = Marshal.AllocHGlobal(size);
                Marshal.Copy(data, 0, p, size);
                Descriptor = Marshal.PtrToStructure<DeviceDescriptor>(p);               
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }

            // configuration descriptor
            var length = (ushort)0x0200;
        
            // Requests up to 0x200 = 512 bytes of configuration 0, which includes the interface
            // descriptors and the DFU functional descriptor that follow the header.
            data = _dev.ControlRead(0x00, 0x06, 0x0200, 0x0000, length);

            p = IntPtr.Zero;

            try
            {
                // The buffer is one byte longer than the requested length, so any reply up to 512
                // bytes fits. It is freed as soon as the UsbConfiguration constructor returns,
                // which is why that constructor and UsbInterface copy out everything they need
                // while parsing.
                p = Marshal.AllocHGlobal(length + 1);
                Marshal.WriteByte(p, 0);
                Marshal.Copy(data, 0, p, data.Count());
  
                configurations.Add(new UsbConfiguration(this, p, data.Count()));
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }

            // The cache is set only here, after both reads have succeeded.
            return Configurations = configurations;
        }
        #region Dfu Commands

        /// <summary>
        /// DFU_GETSTATUS returns 6 bytes: status, 24-bit poll timeout, state and string index. Only
        /// the state byte is passed back; the status code and the poll timeout are not used.
        /// </summary>
        internal DfuState Status()
        {
        var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,    
                Direction = (uint)TransferDirection.In,
                Request = (byte)DfuCommand.GetStatus,
                Value = 0x0000,
                Index = 0x0000,
                Length = 6u       
            };

            var data = _dev.ControlRead(0xA1, command.Request, command.Value, command.Index, (UInt16)command.Length);


           // status
            var status = new DfuStatus();

            var p = IntPtr.Zero;

            try
            {

                var size = Marshal.SizeOf(typeof(DfuStatus));
                p = Marshal.AllocHGlobal(size);
                // DfuStatus is 6 bytes, so the reply must hold at least 6 bytes for this copy to
                // succeed.
                Marshal.Copy(data, 0, p, size);
                status = Marshal.PtrToStructure<DfuStatus>(p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }



            return (DfuState)status.State;
        }

        /// <summary>
        /// Fills the same 6-byte layout field by field instead of through marshaling; data must
        /// hold at least 6 bytes.
        /// </summary>
        internal DfuStatus byteToStatus(byte[] data)
        {
            DfuStatus status = new DfuStatus();
            {
                status.Status = data[0];
                status.PollTimeoutA = data[1];
                status.PollTimeoutB = data[2];
                status.PollTimeoutC = data[3];
                status.State = data[4];
                status.String = data[5];
            }
            return status;
        }


        /// <summary>
        /// Sends a download on block 0 with command byte 0x41 followed by the address in
        /// little-endian order. For example, 0x08004000 becomes 41 00 40 00 08. It then polls every
        /// 10 ms until the state is no longer DfuDownloadBusy.
        /// </summary>
        internal void EraseSector(uint address)
        {
            var data = new byte[]
            {
                0x41,
                (byte)(address),
                (byte)(address >> 8),
                (byte)(address >> 16),
                (byte)(address >> 24)
            };

            var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,
                Direction = (uint)TransferDirection.Out,
                Request = (byte)DfuCommand.Download,
                Value = 0x0000,
                Index = 0x0000,
                Length = (uint)data.Length
            };
            _dev.ControlWrite(0x21, command.Request, command.Value, command.Index, data);

            // wait for erase to finish
            while (Status() == DfuState.DfuDownloadBusy)
                Thread.Sleep(10);
        }

        /// <summary>
        /// DFU_ABORT with no data, then throws InvalidOperationException unless the device reports
        /// DfuIdle, so every caller relies on reaching idle here.
        /// </summary>
        internal void ResetToIdle()
        {
            var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,
                Direction = (uint)TransferDirection.Out,
                Request = (byte)DfuCommand.Abort,
                Value = 0x0000,
                Index = 0x0000,
                Length = 0x0000
            };

            _dev.ControlWrite(0x21, command.Request, command.Value, command.Index, (byte[])null);
            if (Status() != DfuState.DfuIdle)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// Same form as EraseSector but with command byte 0x21. The polling loop afterwards has no
        /// delay, so it keeps issuing GETSTATUS back to back while the device is busy.
        /// </summary>
        internal void SetAddress(uint address)
        {
            var data = new byte[]
            {
                0x21,
                (byte)(address),
                (byte)(address >> 8),
                (byte)(address >> 16),
                (byte)(address >> 24)
            };

            var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,
                Direction = (uint)TransferDirection.Out,
                Request = (byte)DfuCommand.Download,
                Value = 0x0000,
                Index = 0x0000,
                Length = (uint)data.Length
            };

            _dev.ControlWrite(0x21, command.Request, command.Value, command.Index, data);

            while (Status() == DfuState.DfuDownloadBusy) { }
        }

        /// <summary>
        /// Data blocks are offset by 2 on the wire because wValue 0 carries the command downloads
        /// above; block 0 goes out as wValue 2, block 3 as wValue 5. It reads TransferSize bytes,
        /// and the reply can be longer than the last data chunk.
        /// </summary>
        internal byte[] Read(int block)
        {
            var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,
                Direction = (uint)TransferDirection.In,
                Request = (byte)DfuCommand.Upload,
                Value = (ushort)(block + 2),
                Index = 0x0000,
                Length = DefaultConfiguration.TransferSize
            };

            return _dev.ControlRead(0xA1, command.Request, command.Value, command.Index, (UInt16)command.Length);
        }

        /// <summary>
        /// Uses the same block numbering as Read. The caller keeps data at or below TransferSize,
        /// and the method polls every 10 ms until the device leaves DfuDownloadBusy.
        /// </summary>
        internal void Write(int block, byte[] data)
        {
            var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,
                Direction = (uint)TransferDirection.Out,
                Request = (byte)DfuCommand.Download,
                Value = (ushort)(block + 2),
                Index = 0x0000,
                Length = (uint)data.Length
            };

            _dev.ControlWrite(0x21, command.Request, command.Value, command.Index, data);


            // wait for write to finish
            while (Status() == DfuState.DfuDownloadBusy)
                Thread.Sleep(10);
        }

        /// <summary>
        /// Sends a zero-length Download with wValue 0, not the Detach request, and swallows any
        /// exception from the follow-up Status read, so that read never makes Detach throw.
        /// </summary>
        internal void Detach()
        {
            var command = new Command
            {
                Function = (ushort)UsbRequestBlockFunction.ClassInterface,
                Direction = (uint)TransferDirection.Out,
                Request = (byte)DfuCommand.Download,
                Value = 0x0000,
                Index = 0x0000,
                Length = 0x0000
            };

            _dev.ControlWrite(0x21, command.Request, command.Value, command.Index, (byte[])null);
            try
            {
                Status();
            }
            catch
            {
            }
        }
        #endregion
    }
}
