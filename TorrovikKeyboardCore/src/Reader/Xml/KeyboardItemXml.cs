/*
 * XmlSerializer shapes for the items in a row. Items maps key and space elements onto the two
 * subclasses of the shared abstract base in document order, and a row's margin defaults to 0.
 * Attributes missing from a key keep the property initializers, so width and height read as 1.0.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Torrovik.Keyboard.Core.Reader.Xml
{
    public abstract class KeyboardItemXml
    {
        protected KeyboardItemXml()
        {

        }
    }

    public class KeyboardRowXml
    {
        [XmlAttribute("margin")]
        [DefaultValue(0d)]
        public double Margin { get; set; }

        [XmlElement("key", typeof(KeyDefinitionXml))]
        [XmlElement("space", typeof(SpaceDefinitionXml))]
        public List<KeyboardItemXml> Items { get; set; }
    }

    public class KeyDefinitionXml : KeyboardItemXml
    {
        [XmlAttribute("row")]
        public byte Row { get; set; }

        [XmlAttribute("col")]
        public byte Col { get; set; }

        [XmlAttribute("code")]
        public byte Code { get; set; }

        /// <summary>
        /// The reader treats only 1 as programmable; any other value reads as false.
        /// </summary>
        [XmlAttribute("isProgrammable")]
        [DefaultValue((byte)0)]
        public byte IsProgrammable { get; set; }

        [XmlAttribute("style")]
        public string Style { get; set; }

        [XmlAttribute("legend")]
        public string Legend { get; set; }

        [XmlAttribute("label")]
        public string Label { get; set; }

        [XmlAttribute("winKey")]
        public string WinKey { get; set; }

        [XmlAttribute("width")]
        [DefaultValue(1.0)]
        public double Width { get; set; } = 1.0;
        
        [XmlAttribute("height")]
        [DefaultValue(1.0)]
        public double Height { get; set; } = 1.0;

        [XmlElement("combo")]
        public List<ComboDefinitionXml> Combos { get; set; }
    }

    public class SpaceDefinitionXml : KeyboardItemXml
    {
        /// <summary>
        /// There is no initializer here, so a space without a width reads as 0.
        /// </summary>
        [XmlAttribute("width")]
        public double Width { get; set; }
    }
}
