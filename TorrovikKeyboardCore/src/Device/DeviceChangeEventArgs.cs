using System.Collections.Generic;

namespace Torrovik.Keyboard.Core.Device
{
    /// <summary>
    /// Event data with both the added and the removed devices of one change.
    /// </summary>
    public class DeviceChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// List of newly detected devices.
        /// </summary>
        public IList<Device> Added { get; set; }

        /// <summary>
        /// List of removed devices.
        /// </summary>
        public IList<Device> Removed { get; set; }
    }
}
