/*
 * Finds HID interfaces by vendor and product id through SetupAPI and drives one of them with raw
 * Win32 calls. FindDevices walks every present HID interface, keeps those whose path contains the
 * id pattern, and wraps each path in a Device. Open must succeed before any other instance call.
 * It opens the path, reads the report sizes into _capabilities, and builds the async stream that
 * SendOutputReport and ReadInputReport use. Each setter builds a zero-filled buffer of the feature
 * report length, puts a ReportId in byte 0 and its fields after it, sends it with HidD_SetFeature
 * and returns the success flag. Close releases the stream and the handle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Torrovik.Keyboard.Core.Device
{
    public class Device
    {
        public string Path { get; set; }
        public int VendorId { get; set; }
        public int ProductId { get; set; }

        public string ProductName { get; set; }
        public string Firmware { get; internal set; }
        public string SerialNumber { get; set; }
        public string MapName { get; internal set; }

        /// <summary>
        /// Private, so instances come only from FindDevices, which passes the ids it searched for
        /// along with each matching path.
        /// </summary>
        private Device(int vendorId, int productId, string path) {
            this.VendorId = vendorId;
            this.ProductId = productId;
            this.Path = path;
        }

        /// <summary>
        /// Returns every present HID interface whose path contains the lower-case hex pattern. For
        /// example, vendor 0x1234, product 0xABCD and index 1 give
        /// "vid_1234&amp;pid_abcd&amp;mi_01", and a negative index matches every interface of the
        /// device. The match is an ordinal, case-sensitive Contains, and an empty list comes back
        /// when nothing matches.
        /// </summary>
        public static IList<Device> FindDevices(int vendorId, int productId, int index = -1)
        {
            var found = new List<Device>();
            var searchStr = index >= 0 ? $"vid_{vendorId:x4}&pid_{productId:x4}&mi_{index:x2}" : $"vid_{vendorId:x4}&pid_{productId:x4}";

            Guid gHid = Guid.Empty;

            Win32.HidD_GetHidGuid(ref gHid);

            // Flags 18 are DIGCF_PRESENT (0x02) plus DIGCF_DEVICEINTERFACE (0x10), so only
            // connected devices are listed, enumerated by their HID interface class.
            IntPtr hDevInfo = Win32.SetupDiGetClassDevs(ref gHid, IntPtr.Zero, IntPtr.Zero, 18);

            Int32 iDeviceInterface = 0;
            SP_DEVICE_INTERFACE_DATA sDid = new SP_DEVICE_INTERFACE_DATA();
            sDid.cbSize = Marshal.SizeOf(sDid);

            // The post-increment walks interface indexes 0, 1, 2 and so on until
            // SetupDiEnumDeviceInterfaces returns false past the last one.
            while (Win32.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref gHid, iDeviceInterface++, ref sDid))
            {
                Int32 iSize = 0;

                // Get the size of buffer to allocate        
                Win32.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref sDid, IntPtr.Zero, 0, ref iSize, IntPtr.Zero);

                IntPtr ptrDeviceInterfaceDetailData = Marshal.AllocHGlobal(iSize);
                // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA must be set before the second call. In
                // a 64-bit process the struct is padded to 8; in a 32-bit process it is the 4-byte
                // DWORD plus one character, which is 6 for Unicode.
                var size = IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8;
                Marshal.WriteInt32(ptrDeviceInterfaceDetailData, size);

                Win32.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref sDid, ptrDeviceInterfaceDetailData, iSize, ref iSize, IntPtr.Zero);

                // The path string follows the 4-byte cbSize field, so it is read from the buffer
                // at offset 4.
                string sDevicePath = Marshal.PtrToStringAuto(new IntPtr(ptrDeviceInterfaceDetailData.ToInt64() + 4));

                // Freed before the path is compared, since the string has already been copied into
                // managed memory.
                if (ptrDeviceInterfaceDetailData != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptrDeviceInterfaceDetailData);

                if (sDevicePath.Contains(searchStr))
                    found.Add(new Device(vendorId, productId, sDevicePath));
            }
            
            Win32.SetupDiDestroyDeviceInfoList(hDevInfo);

            return found;
        }

        /// <summary>
        /// Mirrors the native HIDP_CAPS layout field for field so HidP_GetCaps can fill it. Open
        /// keeps it in _capabilities, and its report byte lengths size every buffer this class
        /// sends or reads.
        /// </summary>
        internal struct HIDP_CAPS
        {
            internal Int16 Usage;
            internal Int16 UsagePage;
            internal Int16 InputReportByteLength;
            internal Int16 OutputReportByteLength;
            internal Int16 FeatureReportByteLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            internal Int16[] Reserved;
            internal Int16 NumberLinkCollectionNodes;
            internal Int16 NumberInputButtonCaps;
            internal Int16 NumberInputValueCaps;
            internal Int16 NumberInputDataIndices;
            internal Int16 NumberOutputButtonCaps;
            internal Int16 NumberOutputValueCaps;
            internal Int16 NumberOutputDataIndices;
            internal Int16 NumberFeatureButtonCaps;
            internal Int16 NumberFeatureValueCaps;
            internal Int16 NumberFeatureDataIndices;
        }

        #region HID imports

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool
            HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, ref IntPtr PreparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool
            HidD_GetFeature(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int length);
        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool
            HidD_SetFeature(SafeFileHandle HidDeviceObject, byte[] reportBuffer, int length);
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern Int32 HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS Capabilities);
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);
       [DllImport("hid.dll", SetLastError = true)]
        private static extern bool
            HidD_GetProductString(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int length);
        #endregion

        #region BulkTransfer

        /// <summary>
        /// All zero until Open runs, so every report length is 0 before then.
        /// </summary>
        HIDP_CAPS _capabilities;
        SafeFileHandle _handle;
        FileStream _stream;

        /// <summary>
        /// 打开指定的端点
        /// </summary>
        public bool Open()
        {
            // There is already an open endpoint so this means there is nothing to do, return so the user can still do work
            if (_handle != null && !_handle.IsInvalid && !_handle.IsClosed)
                return true;

            // Open a handle to the platform and specify overlapped so we can send multiple transfers at the same time, this can improve transfer speeds
            _handle = FileIo.CreateFile(Path, 0xC0000000, 3, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);

            // An invalid handle stays in _handle, and the check at the top of Open fails for it,
            // so a later Open retries CreateFile.
            if (_handle.IsInvalid) return false;

            IntPtr PreparsedData = new IntPtr();

            // The preparsed data is only needed to read the capabilities, so it is freed right
            // after HidP_GetCaps copies them out.
            HidD_GetPreparsedData(_handle, ref PreparsedData);
            HidP_GetCaps(PreparsedData, ref _capabilities);
            HidD_FreePreparsedData(PreparsedData);

            // isAsync true matches the overlapped flag passed to CreateFile, and FileStream
            // requires the two to agree. The buffer size is the feature report length.
            _stream = new FileStream(_handle, FileAccess.ReadWrite, _capabilities.FeatureReportByteLength, true);

            return true;
        }

        /// <summary>
        /// 关闭端口
        /// </summary>
        public void Close()
        {
            // Close the stream if it is open
            if (_stream != null)
            {
                // The stream is closed before the handle it wraps, and both fields are reset to
                // null so that Open starts over.
                _stream.Close();
                _stream = null;
            }

            // Close the file handle if it is open
            if (_handle != null)
            {
                if (!_handle.IsClosed)
                {
                    _handle.Close();
                }
                _handle = null;
            }
        }

        /// <summary>
        /// 发送报告
        /// </summary>
        public async Task SendOutputReport(byte[] buffer)
        {
            // The buffer must be exactly OutputReportByteLength bytes, which counts the report id
            // byte.
            if (buffer.Length != _capabilities.OutputReportByteLength)
            {
                // Buffer does not match the size in the capabilities, it must be the same size
                throw new ArgumentException($"Buffer size needs to match that reported in capabilities of {_capabilities.OutputReportByteLength} bytes");
            }
            await _stream.WriteAsync(buffer, 0, buffer.Length);
            _stream.Flush(); // Not needed when writing but called just in case
        }

        /// <summary>
        /// 读取输入报告
        /// </summary>
        public async Task<byte[]> ReadInputReport() {
            // Any IOException from the read yields null rather than a report, so callers must
            // check for null.
            try
            {
                byte[] buffer = new byte[_capabilities.InputReportByteLength];
                await _stream.ReadAsync(buffer, 0, buffer.Length);
                return buffer;
            }
            catch (IOException) {
                return null;
            }
        }
        #endregion

        public string GetProductString() {
            // 64 bytes hold up to 32 UTF-16 characters; unused zero bytes decode to NUL characters
            // and are trimmed.
            byte[] Out = new byte[64];
            HidD_GetProductString(_handle, Out, Out.Length);
            return Encoding.Unicode.GetString(Out).Trim('\0');
        }

        public string GetFeatureReportAsString(ReportId reportId) {
            var report = GetFeatureReport(reportId);

            // A failed read gives an empty string rather than null.
            if (report == null) return string.Empty;

            // Byte 0 holds the report id, so the text starts at byte 1.
            return Encoding.ASCII.GetString(report, 1, report.Length - 1).Trim('\0');
        }

        public byte[] GetFeatureReport(ReportId reportId) {
            // Requires Open. With zero capabilities the array is empty and writing byte 0 throws
            // IndexOutOfRangeException.
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            // HidD_GetFeature reads the report whose id is in byte 0, so the id is set before the
            // call. The device's reply then fills the buffer.
            Out[0] = (byte)reportId;  
            if (!HidD_GetFeature(_handle, Out, Out.Length)) {
                return null;
            }
            return Out;
        }

        /// <summary>
        /// Byte layout is report id, cmd, data, with the rest zero.
        /// </summary>
        public bool SetFeatureReport(ReportId reportId, byte cmd, byte data) {
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)reportId;
            Out[1] = cmd;
            Out[2] = data;
            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        public bool SetSerialNumber(string text) {
            // At most nine characters. Each character is cast to a byte, which keeps only its low
            // 8 bits.
            if (text.Length > 9) {
                throw new NotSupportedException("Max serial number set to nine characters in firmware");
            }

            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.SerialNumber;

            int lastindex = 0;
            for (; lastindex < Out.Length - 1 && lastindex < text.Length; lastindex++)
            {
                Out[lastindex + 1] = (byte)text[lastindex];
            }

            // Writes the terminator after the last character, so "AB12" gives bytes
            // 1,'A','B','1','2',0. The feature report must be at least text.Length + 2 bytes, or
            // this index throws.
            Out[lastindex + 1] = 0;

            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        /// <summary>
        /// Copies at most FeatureReportByteLength - 1 characters. With a 33-byte report, for
        /// example, a 40-character name is cut to 32 and sent without a terminator.
        /// </summary>
        public bool SetProductName(string text) {
            if (text.Length > 63) {
                throw new NotSupportedException("Max serial number set to nine characters in firmware");
            }

            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.ProductName;

            int lastindex = 0;
            for (; lastindex < Out.Length - 1 && lastindex < text.Length; lastindex++)
            {
                Out[lastindex + 1] = (byte)text[lastindex];
            }

            // A name that fills the report has no room for the terminator.
            if (lastindex + 1 < Out.Length)
                Out[lastindex + 1] = 0;

            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        /// <summary>
        /// Byte layout is id, column, row, key type, code. KeyType values are single bits, so a
        /// cast combination such as Shift | Control (0b11) also fits in one byte.
        /// </summary>
        public bool SetKeyCode(byte column, byte row, KeyType type, byte code) {
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.KeyCode;
            Out[1] = column;
            Out[2] = row;
            Out[3] = (byte)type;
            Out[4] = code;
            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        /// <summary>
        /// Setup key macros
        /// </summary>
        public bool SetKeyMacro(byte macroIndex, byte column, byte row, byte[] keys) {
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.KeyCode;
            Out[1] = column;
            Out[2] = row;
            Out[3] = (byte)KeyType.Macro;
            // Shares the KeyCode report with SetKeyCode. The Macro type in byte 3 tells the two
            // apart, and the macro index goes in byte 4.
            Out[4] = macroIndex;
            Out[5] = 0;
            // Byte 6 holds the full key count even when fewer keys fit. The cast keeps only the
            // low 8 bits, so 256 keys send 0.
            Out[6] = (byte)keys.Length;

            // Keys start at byte 7, so a 64-byte report carries at most 57 of them and the rest
            // are dropped.
            for(int i = 0; i < Math.Min(keys.Length, Out.Length - 7); i++)
            {
                Out[i + 7] = keys[i];
            }

            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        /// <summary>
        /// Byte layout is id, column, row, then the column and row of the key this one is grouped
        /// under.
        /// </summary>
        public bool SetKeyGroup(byte column, byte row, byte parentColumn, byte parentRow) {
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.KeyGroup;
            Out[1] = column;
            Out[2] = row;
            Out[3] = parentColumn;
            Out[4] = parentRow;
            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        /// <summary>
        /// Sends the map name under the Commit id with the same encoding as SetProductName: one
        /// byte per character, NUL-terminated when room remains.
        /// </summary>
        public bool Commit(string mapName) {
            if (mapName.Length > 63)
            {
                throw new NotSupportedException("map name cannot be longer than 63 characters");
            }

            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.Commit;

            int lastindex = 0;
            for (; lastindex < Out.Length - 1 && lastindex < mapName.Length; lastindex++)
            {
                Out[lastindex + 1] = (byte)mapName[lastindex];
            }

            // A name that fills the report has no room for the terminator.
            if (lastindex + 1 < Out.Length)
                Out[lastindex + 1] = 0;

            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        public bool ResetToBlank()
        {
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.Reset;
            // ResetToBlank and DropToBootloader both send the Reset id; byte 1 selects the action,
            // 0 here and 1 there.
            Out[1] = 0x00;
            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        public bool DropToBootloader()
        {
            byte[] Out = new byte[_capabilities.FeatureReportByteLength];
            Out[0] = (byte)ReportId.Reset;
            Out[1] = 0x01;

            return HidD_SetFeature(_handle, Out, Out.Length);
        }

        /// <summary>
        /// Sent as byte 3 of a KeyCode report; each value is a distinct bit.
        /// </summary>
        public enum KeyType
        {
            Normal      = 0b_0000_0000,
            Shift       = 0b_0000_0001,
            Control     = 0b_0000_0010,
            Alt         = 0b_0000_0100,
            Macro       = 0b_0100_0000,
            Disabled    = 0b_1000_0000,
        }
    }
}
