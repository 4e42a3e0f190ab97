/*
 * Declares the SetupAPI and HID entry points and structs used to list HID device interfaces. The
 * usual order is: get the HID class GUID, open a device information set for it, enumerate
 * interfaces by index, read each interface's detail (its device path), and then destroy the set.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrovik.Keyboard.Core.Device
{
    /// <summary>
    /// Layout must match the SetupAPI struct; cbSize comes from Marshal.SizeOf before each use.
    /// </summary>
    internal struct SP_DEVICE_INTERFACE_DATA
    {
        internal Int32 cbSize;
        internal Guid InterfaceClassGuid;
        internal Int32 Flags;
        internal IntPtr Reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
    internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        internal Int32 cbSize;
        internal string DevicePath;
    }
}

namespace Torrovik.Keyboard.Core.Device
{
    /// <summary>
    /// The SetupAPI and HID calls that find the keyboard's interfaces.
    /// </summary>
    internal static class Win32
    {
        [DllImport("hid.dll")]
        internal static extern void HidD_GetHidGuid(ref Guid hidGuid);

        /// <summary>
        /// On failure this returns INVALID_HANDLE_VALUE rather than zero.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, Int32 flags);

        /// <summary>
        /// memberIndex counts up from zero; false with ERROR_NO_MORE_ITEMS ends the enumeration.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, Int32 memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        /// <summary>
        /// A raw buffer lets callers first pass size zero to learn requiredSize, then allocate and
        /// call again.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData, IntPtr deviceInterfaceDetailData, Int32 deviceInterfaceDetailDataSize, ref Int32 requiredSize, IntPtr deviceInfoData);

        /// <summary>
        /// Frees the set from SetupDiGetClassDevs once enumeration is finished.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
    }
}
