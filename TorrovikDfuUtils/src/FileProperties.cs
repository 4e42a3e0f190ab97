namespace Torrovik.Dfu.Utils
{
    /// <summary>
    /// The fields of the 16-byte DFU file suffix.
    /// </summary>
    public class FileProperties
    {
        public ushort Version { get; set; }
        public ushort Pid { get; set; }
        public ushort Vid { get; set; }
        public uint CRC32 { get; set; }
    }
}
