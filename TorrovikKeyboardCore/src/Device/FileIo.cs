using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace Torrovik.Keyboard.Core.Device
{
    internal static class FileIo
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);
    }
}
