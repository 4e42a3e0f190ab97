/*
 * Carries to DfuFound handlers the number of DFU devices found by a search.
 */
using System;

namespace Torrovik.Keyboard.Programmer
{
    public class DfuEventArgs : EventArgs
    {
        public int Found { get; set; }
    }
}
