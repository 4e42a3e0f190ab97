using System.Collections.Generic;
using System.IO;

namespace Torrovik.Dfu.Utils
{
    /// <summary>
    /// One target of a DfuSe file; its elements stay in the file until Image reads them.
    /// </summary>
    public class Target
    {
        private string _path;
        private long _offset;

        public string Name { get; set; }
        public uint Size { get; set; }
        public uint Elements { get; set; }

        public Target(string path, long offset)
        {
            _path = path;
            _offset = offset;
        }

        /// <summary>
        /// Each element is a little-endian address and size, followed by that many bytes of data.
        /// </summary>
        public IList<Element> Image()
        {
            var result = new List<Element>();

            using (FileStream s = new FileStream(_path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);
                s.Seek(_offset, SeekOrigin.Begin);

                for (uint i = 0; i < Elements; i++)
                {
                    uint address = reader.ReadUInt32();
                    uint size = reader.ReadUInt32();
                    result.Add(new Element { Address = address, Data = new List<byte>(reader.ReadBytes((int)size)) });
                }
            }

            return result;
        }
    }

    public class Element
    {
        public uint Address { get; set; }
        public IList<byte> Data { get; set; }
    }
}
