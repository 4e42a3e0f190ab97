/*
 * Holds one sequence entry: the device codes it sends, the label shown for it and the box where
 * SequenceEditor draws it, with the label taken from the keyboard definition's mapping or given
 * directly for pauses.
 */
using System.Windows.Forms;
using Torrovik.Keyboard.Core;

namespace Torrovik.Keyboard.Programmer
{
	public class SequenceItem
	{
		public SequenceItem(int code, KeyboardDefinition definition) : this(new[] { code }, definition)
		{
		}

		public SequenceItem(int[] codeSequence, string label)
		{
			CodeSequence = codeSequence;
			Label = label;
		}

		public SequenceItem(int[] codeSequence, KeyboardDefinition definition)
		{
			CodeSequence = codeSequence;
			var mapping = definition.GetMappingForCodeSequence(CodeSequence);
			// Without a mapping Label stays null, and AddSequenceItem then skips the item.
			if (mapping != null)
			{
				Label = mapping.Label;
			}
		}
		
		public SequenceItem(Keys key, KeyboardDefinition definition)
		{
			var mapping = definition.Map(key);
			Label = mapping.Label;
			CodeSequence = mapping.KeycodeSequence;
		}

		public string Label { get; set; }
		public int[] CodeSequence { get; set; }
		public System.Drawing.Rectangle Position { get; set; }
	}
}
