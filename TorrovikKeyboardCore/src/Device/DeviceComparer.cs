/*
 * Treats two Device objects as equal when their Path strings match, ignoring ids and names; a null
 * Path hashes to 0.
 */
using System.Collections.Generic;

namespace Torrovik.Keyboard.Core.Device
{
    class DeviceComparer : IEqualityComparer<Device>
    {
        public bool Equals(Device x, Device y)
        {
            return x.Path == y.Path;
        }

        public int GetHashCode(Device obj)
        {
            return obj.Path?.GetHashCode() ?? 0;
        }
    }
}
