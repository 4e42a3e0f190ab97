/*
 * Holds one combo element of a key: the modifier key name and the label for that pairing.
 */
using System.Xml.Serialization;

namespace Torrovik.Keyboard.Core.Reader.Xml
{
    public class ComboDefinitionXml
    {
        [XmlAttribute("modifierKey")]
        public string ModifierKey { get; set; }

        [XmlAttribute("label")]
        public string Label { get; set; }
    }
}
