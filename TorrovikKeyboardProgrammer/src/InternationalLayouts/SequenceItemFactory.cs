/*
 * Builds SequenceItem objects for the editor, reading the provider's current keyboard definition
 * on every call so a changed layout applies to items made afterwards. Device strings are split
 * into code groups, and a two-code group that starts with the pause code becomes a pause item
 * rather than a key.
 */
using System.Collections.Generic;
using System.Linq;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Sequence;

namespace Torrovik.Keyboard.Programmer.InternationalLayouts
{
	internal class SequenceItemFactory
	{
		private const int PauseTimeUnitInMs = 10;
		private static readonly int PauseKeyCode = KeyCodes.Reserved.Pause;

		private readonly KeyboardDefinitionProvider _definitionProvider;

		public SequenceItemFactory(KeyboardDefinitionProvider definitionProvider)
		{
			_definitionProvider = definitionProvider;
		}

		private KeyboardDefinition CurrentDefinition => _definitionProvider.Current;

		public SequenceItem CreateFromCode(int code)
		{
			return new SequenceItem(code, CurrentDefinition);
		}

		public SequenceItem CreateFromCodeSequence(int[] codeSequence)
		{
			if (codeSequence.Length == 2 && codeSequence[0] == PauseKeyCode)
			{
				// The second code is the count of 10 ms units: [pause, 25] gives 25 × 10 = 250 ms.
				return CreateForPause(codeSequence[1] * PauseTimeUnitInMs);
			}

			return new SequenceItem(codeSequence, CurrentDefinition);
		}

		public SequenceItem CreateFromKeyPress(System.Windows.Forms.Keys keys)
		{
			return new SequenceItem(keys, CurrentDefinition);
		}

		public IEnumerable<SequenceItem> CreateFromDeviceSequence(string stringDeviceSequence)
		{
			// The iterator is lazy, so parsing, and any FormatException from a non-numeric entry,
			// happens on first enumeration; empty entries from repeated separators are dropped.
			var codeSequence = stringDeviceSequence
				.Split(new[] {',', ';'}, System.StringSplitOptions.RemoveEmptyEntries)
				.Select(c => int.Parse(c))
				.ToArray();
			var items = codeSequence.ToApplicationSequence();
			foreach (var item in items)
			{
				yield return CreateFromCodeSequence(item);
			}
		}

		public SequenceItem CreateForPause(int pauseTimeInMs)
		{
			// Integer division drops the remainder: 255 ms is labelled "Pause 255 ms" but stores
			// 25, which reads back as 250 ms.
			return new SequenceItem(new[] {PauseKeyCode, pauseTimeInMs / PauseTimeUnitInMs}, $"Pause {pauseTimeInMs} ms");
		}
	}
}
