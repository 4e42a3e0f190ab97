/*
 * Event data carrying a keyboard and how many keyboards were found, both as given to the
 * constructor.
 */
using System;

namespace Torrovik.Keyboard.Programmer
{
    public class KeyboardSelectedEventArgs : EventArgs
    {
        public KeyboardItem Keyboard { get; set; }
        public int Count { get; set; }

        public KeyboardSelectedEventArgs(KeyboardItem keyboard, int howManyFound)
        {
            Keyboard = keyboard;
            Count = howManyFound;
        }
    }
}
