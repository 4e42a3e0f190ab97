/*
 * Builds DfuSe firmware files for the DFU tests. Each element is written as address, length and
 * data inside one named target, which is wrapped in the file prefix and the DFU suffix with its
 * CRC. Pattern gives fill data that is easy to compare.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torrovik.Dfu.Utils;

namespace Torrovik.Tests
{
    /// <summary>
    /// Writes a DfuSe file with one target holding the given elements.
    /// </summary>
    public static class DfuFile
    {
        public static void Write(string path, string targetName, params (uint Address, byte[] Data)[] elements)
        {
            var target = new MemoryStream();
            var t = new BinaryWriter(target);
            foreach (var element in elements)
            {
                t.Write(element.Address);
                t.Write((uint)element.Data.Length);
                t.Write(element.Data);
            }

            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            w.Write(Encoding.ASCII.GetBytes("DfuSe"));
            w.Write((byte)1);
            // The image size counts the 11-byte prefix, the 274-byte target prefix (signature,
            // alternate setting, named flag, 255-byte name, size, element count) and the elements,
            // but not the suffix.
            w.Write((uint)(11 + 274 + target.Length));
            w.Write((byte)1);
            w.Write(Encoding.ASCII.GetBytes("Target"));
            w.Write((byte)0);
            // Written as an int, so the named flag takes four bytes.
            w.Write(1);
            var name = new byte[255];
            // The name is zero-padded to 255 bytes; a longer name makes CopyTo throw.
            Encoding.ASCII.GetBytes(targetName).CopyTo(name, 0);
            w.Write(name);
            w.Write((uint)target.Length);
            w.Write((uint)elements.Length);
            w.Write(target.ToArray());
            // Suffix: device version, product id, vendor id, DFU version, the reversed signature
            // and the suffix length 16, then a CRC over every byte before it.
            w.Write((ushort)0x0200);
            w.Write((ushort)0xDF11);
            w.Write((ushort)0x0483);
            w.Write((ushort)0x011A);
            w.Write(Encoding.ASCII.GetBytes("UFD"));
            w.Write((byte)16);
            w.Write(Crc32.Calculate(file.ToArray()));
            File.WriteAllBytes(path, file.ToArray());
        }

        public static byte[] Pattern(int length)
        {
            var data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = (byte)(i * 7 + 3);
            return data;
        }
    }
}
