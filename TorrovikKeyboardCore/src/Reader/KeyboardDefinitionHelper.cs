/*
 * Turns a Windows Forms modifier flag set into HID modifier codes, always the left-hand ones,
 * yielded in the fixed order Shift, Control, Alt. For example, Control plus Shift gives 0xE1 then
 * 0xE0, and a key with no modifier flags yields nothing.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Torrovik.Keyboard.Core.Reader
{
    internal static class KeyboardDefinitionHelper
    {
        public static IEnumerable<int> GetModifierCodes(Keys modifierKey)
        {
            if (modifierKey.HasFlag(Keys.Shift))
            {
                yield return KeyCodes.Modifier.LShift;
            }
            if (modifierKey.HasFlag(Keys.Control))
            {
                yield return KeyCodes.Modifier.LControl;
            }
            if (modifierKey.HasFlag(Keys.Alt))
            {
                yield return KeyCodes.Modifier.LAlt;
            }
        }
    }
}
