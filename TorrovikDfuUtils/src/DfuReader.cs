/*
 * Parses a DfuSe firmware file into its image size, suffix properties and a list of targets. Read
 * opens the file once and calls ReadPrefix, ReadSuffix and ReadTargets on one BinaryReader, in
 * that order. The prefix checks the signature and version and yields the target count. The suffix
 * is checked out of sequence at the file's end, and the stream is then put back. Each target
 * header is then read in turn, and each Target holds the file path and the offset of its element
 * data rather than the data itself. Any mismatch throws FormatException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Torrovik.Dfu.Utils
{
    public class DfuReader
    {
        private const int Version = 1;
        private string _path;

        public uint ImageSize { get; set; }
        public IList<Target> Targets { get; set; }
        public FileProperties Properties { get; set; }

        public DfuReader(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Returns the number of targets read, which equals the count byte from the prefix; the
        /// stream is closed before returning.
        /// </summary>
        public int Read()
        {
            using (FileStream s = new FileStream(_path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                // Prefix   
                int count = ReadPrefix(reader);

                // Suffix
                ReadSuffix(reader);

                // Elements
                Targets = ReadTargets(reader, count);
            }

            return Targets.Count;
        }

        private int ReadPrefix(BinaryReader reader)
        {
            if ("DfuSe" != new string(reader.ReadChars(5))) { throw new FormatException("This is not a DfuSe file format"); }
            if (Version != reader.ReadByte()) { throw new FormatException("Only version 1 DfuSe files supported"); }

            ImageSize = reader.ReadUInt32();

            // number of images
            return reader.ReadByte();
        }

        /// <summary>
        /// Must run right after ReadPrefix: it seeks away, then restores the saved position so
        /// ReadTargets starts just past the prefix.
        /// </summary>
        private void ReadSuffix(BinaryReader reader)
        {
            // save our position for later
            long position = reader.BaseStream.Position;

            // roll to the start of the suffix
            reader.BaseStream.Seek(-16, SeekOrigin.End);

            // read the properties
            Properties = new FileProperties();

            // device release number, represented in Binary-Coded Decimal
            Properties.Version = reader.ReadUInt16();

            // USB Product IDentifier
            Properties.Pid = reader.ReadUInt16();

            // USB Vendor IDentifier
            Properties.Vid = reader.ReadUInt16();

            // The suffix is 16 bytes: six bytes of properties, then these fields, which must read
            // 0x011A, "UFD" and 0x10, then the 4-byte CRC.
            ushort spec = reader.ReadUInt16();
            string suffix = new string(reader.ReadChars(3));
            byte length = reader.ReadByte();

            if (0x011A != spec || "UFD" != suffix || 0x10 != length)
            {
                throw new FormatException("Corrupt end of file suffix");
            }

            byte[] crc = reader.ReadBytes(4);

            // The stored CRC is little-endian, so bytes 78 56 34 12 give 0x12345678.
            Properties.CRC32 = ((uint)crc[3] << 24);
            Properties.CRC32 |= ((uint)crc[2] << 16);
            Properties.CRC32 |= ((uint)crc[1] << 8);
            Properties.CRC32 |= ((uint)crc[0]);

            reader.BaseStream.Seek(0, SeekOrigin.Begin);
            // Everything except the final 4 CRC bytes is checksummed, so the suffix fields are
            // covered too.
            byte[] data = reader.ReadBytes((int)(reader.BaseStream.Length - 4));

            if (Properties.CRC32 != Crc32.Calculate(data))
            {
                throw new FormatException("failed CRC check");
            }

            reader.BaseStream.Seek(position, SeekOrigin.Begin);
        }

        private IList<Target> ReadTargets(BinaryReader reader, int count)
        {
            List<Target> result = new List<Target>();

            for (int i = 0; i < count; i++)
            {
                if ("Target" != new string(reader.ReadChars(6))) { throw new FormatException("Cannot match a Target signature"); }
                
                // One byte and one 32-bit value after the signature are read only to be skipped.
                reader.ReadByte();
                reader.ReadInt32();
                // The name field is a fixed 255 bytes; only the text before the first NUL is kept.
                string name = Encoding.ASCII.GetString(reader.ReadBytes(0xff));
                name = name.Substring(0, name.IndexOf('\0'));

                uint size = reader.ReadUInt32();
                uint elements = reader.ReadUInt32();

                // The Target records the offset just past its header, where its element data
                // begins; the seek then skips size bytes to the next target signature.
                result.Add(new Target(_path, reader.BaseStream.Position) { Name = name, Size = size, Elements = elements });

                reader.BaseStream.Seek(size, SeekOrigin.Current);
            }

            return result;
        }
    }
}
