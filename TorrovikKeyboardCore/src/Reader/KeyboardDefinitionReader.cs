/*
 * Turns a keyboard definition XML document into a KeyboardDefinition. Read deserializes the text
 * into the Xml classes with a shared XmlSerializer. MapToDefinition then copies each row into a
 * KeyboardRow of Key and Spacer items in document order. BuildKeyMapping afterwards fills
 * KeyMapping, keyed by Windows Forms Keys values, from the keys and hidden mappings that name a
 * winKey.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Torrovik.Keyboard.Core.Reader.Xml;

namespace Torrovik.Keyboard.Core.Reader
{
    public class KeyboardDefinitionReader
    {
        /// <summary>
        /// Built once and reused by every Read call.
        /// </summary>
        static XmlSerializer _serializer = new XmlSerializer(typeof(KeyboardDefinitionXml));

        public static KeyboardDefinition Read(StreamReader stream)
        {
            var data = (KeyboardDefinitionXml)_serializer.Deserialize(stream);
            return MapToDefinition(data);
        }

        private static KeyboardDefinition MapToDefinition(KeyboardDefinitionXml xml)
        {
            KeyboardDefinition definition = new KeyboardDefinition();

            foreach(var row in xml.Rows)
            {
                var keyRow = new KeyboardRow()
                {
                    Margin = row.Margin
                };

                // A row with no key or space elements gives an empty KeyboardRow.
                foreach(var item in row.Items ?? Enumerable.Empty<KeyboardItemXml>())
                {
                    switch(item)
                    {
                        case KeyDefinitionXml key:

                            // Only isProgrammable="1" counts as programmable. The style check
                            // ignores case, so "LShaped" and "lshaped" both set the LShaped flag.
                            var newKey = new Key(key.Legend)
                            {
                                Width = key.Width,
                                Height = key.Height,
                                Row = key.Row,
                                Column = key.Col,
                                Code = key.Code,
                                IsProgrammable = key.IsProgrammable == 1,
                            };

                            if (key.Style?.ToLower() == "lshaped")
                            {
                                newKey.Attributes = Attributes.LShaped;
                            }

                            keyRow.Add(newKey);

                            break;
                        case SpaceDefinitionXml spacer:
                            keyRow.Add(new Spacer()
                            {
                                Width = spacer.Width
                            });
                            break;

                        // Reached for an item of any other KeyboardItemXml subclass.
                        default:
                            throw new NotImplementedException("Unknown keyboard item type: " + item?.GetType().Name);
                    }
                    
                }

                definition.Rows.Add(keyRow);
            }

            BuildKeyMapping(definition, xml);

            return definition;
        }

        /// <summary>
        /// Visible keys from every row come first, then hidden mappings. Entries are written
        /// through the indexer, so a later key with the same Keys value replaces an earlier one.
        /// </summary>
        private static void BuildKeyMapping(KeyboardDefinition definition, KeyboardDefinitionXml xml)
        {
            var keys = xml.Rows.SelectMany(r => r.Items?.OfType<KeyDefinitionXml>() ?? Enumerable.Empty<KeyDefinitionXml>());

            foreach (var key in keys.Concat(xml.HiddenMappings ?? Enumerable.Empty<KeyDefinitionXml>()).ToList())
            {
                // Keys with no winKey, or whose name Enum.TryParse cannot match, get no mapping.
                // The label falls back from label to legend to the winKey text.
                if (key.WinKey != null && Enum.TryParse<Keys>(key.WinKey, out var winKey))
                {
                    definition.KeyMapping[winKey] = new MappedKey()
                    {
                        Label = key.Label ?? key.Legend ?? key.WinKey,
                        KeycodeSequence = new int[] { key.Code }
                    };

                    foreach(var combo in key.Combos ?? Enumerable.Empty<ComboDefinitionXml>())
                    {
                        if (combo.ModifierKey != null && Enum.TryParse<Keys>(combo.ModifierKey, out var comboKey))
                        {
                            var comboMapping = new MappedKey()
                            {
                                Label = combo.Label,
                                KeycodeSequence = KeyboardDefinitionHelper.GetModifierCodes(comboKey).Append(key.Code).ToArray()
                            };

                            // The dictionary key is the bitwise OR of both Keys values, such as
                            // Keys.A | Keys.Shift. Its sequence is the codes GetModifierCodes
                            // returns for the modifier, followed by the key's own code.
                            definition.KeyMapping[winKey | comboKey] = comboMapping;
                        }
                    }
                }
            }
        }
    }
}
