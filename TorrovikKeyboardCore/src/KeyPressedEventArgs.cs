/*
 * Event payloads: one carries the key first pressed, the key now current and whether Shift was
 * held; the other carries a raw code with its direction and time.
 */
using System;

namespace Torrovik.Keyboard.Core
{
    public class KeyPressedEventArgs : EventArgs
    {
        public KeyPressedEventArgs(Key original, Key current, bool shift)
        {
            Original = original;
            Current = current;
            Shift = shift;
        }
        
        public Key Original { get; set; }

        public Key Current { get; set; }

        public bool Shift { get; set; }
    }

    public class HookedEventArgs
    {
        public int Code { get; set; }

        public KeyDirection Direction { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
