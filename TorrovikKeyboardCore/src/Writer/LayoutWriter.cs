/*
 * Serialises a list of keys to XML: a root keys element carrying a version attribute holds one key
 * element per key, with row, column, code and label. Optional sequence, colour and grouping
 * attributes are added where set, and the document is saved to the given stream.
 */
using Torrovik.Keyboard.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Torrovik.Keyboard.Core.Writer
{
    public class LayoutWriter
    {
        public void Write(Stream stream, List<Key> keys)
        {
            var element = new XElement("keys", new XAttribute("version", "1.0"));
            foreach (var key in keys)
            {
                var keyElement = new XElement("key",
                    new XAttribute("r", key.Row),
                    new XAttribute("c", key.Column),
                    new XAttribute("code", key.Code),
                    new XAttribute("label", key.Legend));

                if (!String.IsNullOrEmpty(key.Sequence))
                {
                    keyElement.Add(new XAttribute("seq", key.Sequence));
                }

                if (key.Color.HasValue)
                {
                    // Written as uppercase ARGB hex with no padding; for example, opaque red
                    // becomes FFFF0000.
                    keyElement.Add(new XAttribute("color", key.Color.Value.ToArgb().ToString("X")));
                }

                if (key.GroupedWithItem != null)
                {
                    if (key.GroupedWithItem is Key k)
                    {
                        // Stores the anchor's column and row, then this key's direction flag as a
                        // number; for example, an anchor at column 3, row 1 gives 3:1: followed by
                        // the flag.
                        keyElement.Add(new XAttribute("groupedWith", $"{k.Column}:{k.Row}:{(int)key.GroupedWith}"));
                    }
                }

                element.Add(keyElement);
            }
            new XDocument(element).Save(stream);
        }

    }
}
