namespace Torrovik.Dfu.Utils
{
    /// <summary>
    /// The CRC of a DFU file suffix: reflected polynomial 0xEDB88320, initial value 0xFFFFFFFF and
    /// no final inversion.
    /// </summary>
    public static class Crc32
    {
        public static uint Calculate(byte[] data)
        {
            uint crc = 0xFFFFFFFF;

            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }

            return crc;
        }
    }
}
