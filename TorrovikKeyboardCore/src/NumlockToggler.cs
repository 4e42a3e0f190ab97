using System.Runtime.InteropServices;

namespace Torrovik.Keyboard.Core
{
    public static class NumlockToggler
    {
        private const byte VK_NUMLOCK = 0x90;
        private const uint KEYEVENTF_EXTENDEDKEY = 0x1;
        private const uint KEYEVENTF_KEYUP = 0x2;

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, System.UIntPtr dwExtraInfo);

        /// <summary>
        /// Presses NumLock when its toggle is not as asked.
        /// </summary>
        public static void Set(bool on)
        {
            if (((GetKeyState(VK_NUMLOCK) & 1) != 0) == on)
            {
                return;
            }

            keybd_event(VK_NUMLOCK, 0x45, KEYEVENTF_EXTENDEDKEY, System.UIntPtr.Zero);
            keybd_event(VK_NUMLOCK, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, System.UIntPtr.Zero);
        }
    }
}
