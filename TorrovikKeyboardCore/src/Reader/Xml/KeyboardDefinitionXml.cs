/*
 * Root shape of a keyboard document: repeated row elements, plus key entries inside hiddenMappings
 * that map keys no row shows.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torrovik.Keyboard.Core.Reader.Xml
{
    [XmlRoot("keyboard")]
    public class KeyboardDefinitionXml
    {
        [XmlElement("row")]
        public List<KeyboardRowXml> Rows { get; set; }

        [XmlArray("hiddenMappings")]
        [XmlArrayItem("key")]
        public List<KeyDefinitionXml> HiddenMappings { get; set; }
    }
}
