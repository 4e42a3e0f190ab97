using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Torrovik.Keyboard.Core
{
    public class KeyboardRow
    {
        /// <summary>
        /// Room before the row's first item, in units.
        /// </summary>
        public double Margin { get; set; }

        public List<KeyboardItemBase> Items { get; } = new List<KeyboardItemBase>();

        public void Add(KeyboardItemBase item)
        {
            Items.Add(item);
        }
    }

    /// <summary>
    /// The label and key codes that a Windows key combination gives.
    /// </summary>
    public class MappedKey
    {
        public string Label { get; set; }

        public int[] KeycodeSequence { get; set; }
    }

    public class KeyboardDefinition
    {
        public List<KeyboardRow> Rows { get; } = new List<KeyboardRow>();

        public Dictionary<Keys, MappedKey> KeyMapping { get; } = new Dictionary<Keys, MappedKey>();

        /// <summary>
        /// Keys with no mapping give one with no label and no codes.
        /// </summary>
        public MappedKey Map(Keys keys)
        {
            return KeyMapping.TryGetValue(keys, out var mapping) ? mapping : new MappedKey { KeycodeSequence = new int[0] };
        }

        /// <summary>
        /// The mapping whose codes equal the sequence, or null.
        /// </summary>
        public MappedKey GetMappingForCodeSequence(int[] codeSequence)
        {
            return KeyMapping.Values.FirstOrDefault(m => m.KeycodeSequence.SequenceEqual(codeSequence));
        }
    }
}
