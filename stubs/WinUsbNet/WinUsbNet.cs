// Stand-in for the WinUsbNet library: it does not reach USB. It plays the keyboard's DfuSe
// bootloader from the stand-ins' shared folder, named by the environment variable KEYBOARD_STUB_DIR.
// While the folder's file `mode` holds `dfu`, WinUsbManager lists one device. That device answers
// the standard descriptor requests and the DfuSe requests (GETSTATUS, ABORT, DNLOAD of erase 0x41,
// set address 0x21, data blocks from wValue 2 and the empty DNLOAD that leaves DFU, UPLOAD of
// blocks) on an in-memory flash laid out as its interface string says, whose first two sectors
// are read-only. Leaving DFU writes the flash to the folder's file `flash` and sets `mode` back to
// `keyboard`.
// `flash` is plain text: one line for each 16 bytes that are not all erased (0xFF), as the
// address in hex, a colon and the bytes in hex, e.g. "08008000: 00 01 02 ...". It is read back
// when the bootloader opens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace WinUsbNet
{
    public class WinUsbManager
    {
        public WinUsbManager(Guid deviceInterface)
        {
            UsbDevices = new List<UsbDevice>();
            if (UsbDevice.Mode() == "dfu")
                UsbDevices.Add(new UsbDevice(@"\\?\usb#vid_0483&pid_df11#standin0001#{" + deviceInterface + "}"));
        }

        public IList<UsbDevice> UsbDevices { get; private set; }
    }

    public class UsbDevice
    {
        const string Layout = "@Internal Flash  /0x08000000/02*016Ka,06*016Kg";
        const uint FlashStart = 0x08000000;
        const int SectorSize = 16 * 1024, ReadOnlySectors = 2, TransferSize = 2048;

        // DFU states and status codes that the stand-in takes.
        const byte DfuIdle = 2, DnloadSync = 3, DnBusy = 4, DnloadIdle = 5, UploadIdle = 9, DfuError = 10;
        const byte StatusOk = 0, ErrTarget = 1, ErrWrite = 3, ErrAddress = 8;

        byte[] _flash;
        byte _state = DfuIdle, _status = StatusOk;
        uint _address = FlashStart;
        byte[] _pending;
        ushort _pendingBlock;

        internal UsbDevice(string name)
        {
            DeviceName = name;
        }

        public string DeviceName { get; private set; }
        public bool IsOpen { get; private set; }
        public object Tag { get; set; }
        public Func<UsbDevice, string> GetMyString { get; set; }

        static string Folder => Environment.GetEnvironmentVariable("KEYBOARD_STUB_DIR");

        internal static string Mode()
        {
            var path = Folder == null ? null : Path.Combine(Folder, "mode");
            return path != null && File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        public void Open()
        {
            CheckPresent();
            if (_flash == null)
                _flash = ReadFlash();
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public byte[] ControlRead(byte requestType, byte request, ushort value, ushort index, ushort length)
        {
            CheckOpen();
            byte[] data;

            if (request == 0x06)
                data = Descriptor(value);
            else if (request == 0x03)
                data = GetStatus();
            else if (request == 0x02 && value >= 2)
                data = Upload(value, length);
            else
                throw new IOException($"Request {request:x2} not supported");

            return data.Take(length).ToArray();
        }

        public void ControlWrite(byte requestType, byte request, ushort value, ushort index, byte[] data)
        {
            CheckOpen();

            if (request == 0x06)
            {
                // ABORT returns to dfuIDLE from every state but dfuERROR.
                if (_state != DfuError)
                    _state = DfuIdle;
            }
            else if (request == 0x04)
            {
                _state = DfuIdle;
                _status = StatusOk;
            }
            else if (request == 0x01 && (_state == DfuIdle || _state == DnloadIdle))
            {
                if (data == null || data.Length == 0)
                {
                    LeaveDfu();
                    return;
                }
                _pending = data;
                _pendingBlock = value;
                _state = DnloadSync;
            }
            else
            {
                Fail(ErrTarget);
            }
        }

        byte[] GetStatus()
        {
            var state = _state;
            if (_state == DnloadSync)
            {
                Execute(_pendingBlock, _pending);
                state = _state == DfuError ? DfuError : DnBusy;
            }
            return new byte[] { _status, 10, 0, 0, state, 0 };
        }

        void Execute(ushort block, byte[] data)
        {
            _state = DnloadIdle;

            if (block >= 2)
            {
                var start = _address + (uint)((block - 2) * TransferSize);
                if (!Writable(start, data.Length))
                {
                    Fail(ErrWrite);
                    return;
                }
                // Flash bits can only be cleared; a write over bytes not erased spoils them.
                for (int i = 0; i < data.Length; i++)
                    _flash[start - FlashStart + i] &= data[i];
            }
            else if (block == 0 && data.Length == 5 && (data[0] == 0x41 || data[0] == 0x21))
            {
                var address = BitConverter.ToUInt32(data, 1);
                if (data[0] == 0x21)
                {
                    _address = address;
                }
                else if (Writable(address, 1))
                {
                    var sector = (address - FlashStart) / SectorSize * SectorSize;
                    for (int i = 0; i < SectorSize; i++)
                        _flash[sector + i] = 0xFF;
                }
                else
                {
                    Fail(ErrAddress);
                }
            }
            else
            {
                Fail(ErrTarget);
            }
        }

        bool Writable(uint address, int length)
        {
            return address >= FlashStart + ReadOnlySectors * SectorSize && address + length <= FlashStart + _flash.Length;
        }

        void Fail(byte status)
        {
            _status = status;
            _state = DfuError;
        }

        byte[] Upload(ushort block, ushort length)
        {
            if (_state != DfuIdle && _state != UploadIdle)
            {
                Fail(ErrTarget);
                throw new IOException("Upload refused in this state");
            }
            _state = UploadIdle;
            var start = (long)_address + (block - 2) * length - FlashStart;
            if (start < 0 || start >= _flash.Length)
                return new byte[0];
            return _flash.Skip((int)start).Take(length).ToArray();
        }

        byte[] Descriptor(ushort value)
        {
            var type = value >> 8;
            var index = value & 0xFF;

            if (type == 1)
                return new byte[] { 18, 1, 0x00, 0x02, 0, 0, 0, 64, 0x83, 0x04, 0x11, 0xDF, 0x00, 0x22, 1, 2, 3, 1 };

            if (type == 2)
                return new byte[]
                {
                    9, 2, 27, 0, 1, 1, 0, 0xC0, 50,
                    // interface 0: application specific class, DFU, DFU mode, layout string 4
                    9, 4, 0, 0, 0, 0xFE, 1, 2, 4,
                    // DFU functional descriptor: attributes, detach timeout, transfer size, DFU 1.1a
                    9, 0x21, 0x0B, 0xFF, 0x00, TransferSize & 0xFF, TransferSize >> 8, 0x1A, 0x01
                };

            if (type == 3)
            {
                var strings = new[] { null, "Torrovik (stand-in)", "DFU bootloader (stand-in)", "STANDIN0001", Layout };
                if (index == 0)
                    return new byte[] { 4, 3, 0x09, 0x04 };
                if (index < strings.Length)
                {
                    var text = Encoding.Unicode.GetBytes(strings[index]);
                    return new byte[] { (byte)(text.Length + 2), 3 }.Concat(text).ToArray();
                }
            }

            throw new IOException($"No descriptor {value:x4}");
        }

        void LeaveDfu()
        {
            var text = new StringBuilder();
            for (int offset = 0; offset < _flash.Length; offset += 16)
            {
                var line = _flash.Skip(offset).Take(16).ToArray();
                if (line.Any(b => b != 0xFF))
                    text.AppendLine($"{FlashStart + offset:X8}: " + string.Join(" ", line.Select(b => b.ToString("X2"))));
            }
            File.WriteAllText(Path.Combine(Folder, "flash"), text.ToString());
            File.WriteAllText(Path.Combine(Folder, "mode"), "keyboard\n");
            IsOpen = false;
        }

        byte[] ReadFlash()
        {
            var flash = Enumerable.Repeat((byte)0xFF, 8 * SectorSize).ToArray();
            var path = Path.Combine(Folder, "flash");
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path).Where(l => l.Contains(':')))
                {
                    var parts = line.Split(':');
                    var offset = uint.Parse(parts[0].Trim(), NumberStyles.HexNumber) - FlashStart;
                    var bytes = parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < bytes.Length; i++)
                        flash[offset + i] = byte.Parse(bytes[i], NumberStyles.HexNumber);
                }
            }
            return flash;
        }

        void CheckPresent()
        {
            if (Mode() != "dfu")
                throw new IOException("The device is not connected");
        }

        void CheckOpen()
        {
            CheckPresent();
            if (!IsOpen)
                throw new InvalidOperationException("The device is not open");
        }
    }
}
