/*
 * Event data telling listeners whether a sequence change came with a new layout.
 */
using System;

namespace Torrovik.Keyboard.Core
{
    public class SequenceChangedEventArgs : EventArgs
    {
        public bool NewLayout { get; set; }
    }
}
