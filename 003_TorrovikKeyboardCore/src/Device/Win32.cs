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
