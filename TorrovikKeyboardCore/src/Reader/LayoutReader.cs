/*
 * Applies a saved layout to keys that already exist. Each child of a keys root is matched to a key
 * by its r and c attributes, and its code, label, sequence, colour and grouping overwrite that
 * key's values. Elements with no matching key are skipped, and a root with any other name leaves
 * the list unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Torrovik.Keyboard.Core.Reader
{
    public class LayoutReader
    {
        /// <summary>
        /// A missing attribute reads as 0, but a present value must parse as a byte, so "300" or
        /// "x" throws.
        /// </summary>
        byte GetAttribute(XElement element, string name)
        {
            var attribute = element.Attribute(name);

            if (attribute != null)
            { 
                return byte.Parse(attribute.Value);
            }

            return 0;
        }

        public void Read(Stream stream, System.Collections.Generic.List<Key> keys)
        {
            var doc = XDocument.Load(stream);

            if (doc.Root.Name != "keys") return;

            foreach (var keyElement in doc.Root.Elements())
            {
                var row = GetAttribute(keyElement, "r");
                var column = GetAttribute(keyElement, "c");

                var item = keys.Where(x => x.Column == column && x.Row == row).FirstOrDefault();

                if (item is null) continue;

                var labelAttribute = keyElement.Attribute("label");
                var seqAttribute = keyElement.Attribute("seq");
                var colorAttribute = keyElement.Attribute("color");
                var groupedWithAttribute = keyElement.Attribute("groupedWith");

                // Always overwritten, so an element without a code sets the key's code to 0.
                item.Code = GetAttribute(keyElement, "code");

                if (labelAttribute != null)
                    item.Legend = labelAttribute.Value;

                if (seqAttribute != null)
                    item.Sequence = seqAttribute.Value;

                // Parsed as hex ARGB: "FF0000FF" is opaque blue, while six digits such as "FF0000"
                // leave alpha at 0, giving a fully transparent red.
                if (colorAttribute != null)
                    item.Color = Color.FromArgb(int.Parse(colorAttribute.Value, System.Globalization.NumberStyles.HexNumber));

                if (groupedWithAttribute != null)
                {
                    // The format is column:row:position, so "3:1:1" groups this key with the key
                    // at column 3, row 1, as Left.
                    var parts = groupedWithAttribute.Value.Split(':');

                    item.GroupedWithItem = keys.Where(x => x.Column == int.Parse(parts[0]) && x.Row == int.Parse(parts[1])).FirstOrDefault();
                    // A group with a position that has no key is ignored, as an entry for one is.
                    item.GroupedWith = item.GroupedWithItem == null ? NeighbourPosition.None : (NeighbourPosition)int.Parse(parts[2]);

                    // The grouped key absorbs this key's size, so widths of 1 and 1.25 give a
                    // width of 2.25.
                    if (item.GroupedWith == NeighbourPosition.Left)
                        item.GroupedWithItem.Width += item.Width;

                    if (item.GroupedWith == NeighbourPosition.Above)
                        item.GroupedWithItem.Height += item.Height;
                }
            }
        }
    }
}
