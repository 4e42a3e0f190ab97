using System;
using System.Collections.Generic;
using System.Globalization;

namespace Torrovik.DfuWinUsb
{
    public class Sector
    {
        public long Start { get; set; }
        public long Size { get; set; }
        public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// The DfuSe memory layout given as an interface string, such as
    /// "@Internal Flash  /0x08000000/02*016Ka,06*016Kg": a name, a start address, then groups of
    /// count*size with a unit (B, K or M) and a type letter a to g whose third bit allows writing.
    /// </summary>
    public class EepromDescriptor
    {
        public string Name { get; set; }
        public IList<Sector> Sectors { get; set; } = new List<Sector>();

        public static EepromDescriptor Parse(string text)
        {
            var parts = text.Split('/');
            var result = new EepromDescriptor { Name = parts[0].TrimStart('@').Trim() };

            for (int p = 1; p + 1 < parts.Length; p += 2)
            {
                long address = long.Parse(parts[p].Trim().Substring(2), NumberStyles.HexNumber);

                foreach (var group in parts[p + 1].Split(','))
                {
                    var star = group.IndexOf('*');
                    int count = int.Parse(group.Substring(0, star));
                    var size = group.Substring(star + 1).Trim();
                    char type = size[size.Length - 1];
                    char unit = size[size.Length - 2];
                    long bytes = long.Parse(size.Substring(0, size.Length - 2));
                    bytes *= unit == 'M' ? 1024 * 1024 : unit == 'K' ? 1024 : 1;

                    for (int i = 0; i < count; i++)
                    {
                        result.Sectors.Add(new Sector { Start = address, Size = bytes, ReadOnly = ((type - 'a' + 1) & 4) == 0 });
                        address += bytes;
                    }
                }
            }

            return result;
        }
    }
}
