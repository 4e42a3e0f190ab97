/*
 * Supplies the XML text of a small keyboard definition and parses it on demand for the tests.
 */
using System.IO;
using System.Text;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Reader;

namespace Torrovik.Tests
{
    /// <summary>
    /// A small keyboard definition: a row with a margin, a spacer and an L-shaped Enter, then a
    /// three by three block of programmable keys (columns 0 to 2, rows 1 to 3).
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// Row 0 keys lack isProgrammable, so Esc, 1 and Enter cannot be selected or programmed.
        /// Left Shift uses code 225, the same as the hidden Shift mapping, and the hidden entries
        /// label Windows keys that have no key drawn.
        /// </summary>
        public const string Small = @"<keyboard>
  <row margin='0.5'>
    <key row='0' col='0' code='41' legend='Esc' winKey='Escape' />
    <space width='0.5' />
    <key row='0' col='1' code='30' legend='1' winKey='D1'><combo modifierKey='Shift' label='!' /></key>
    <key row='0' col='2' code='40' legend='Enter' winKey='Return' width='1.5' height='2' style='LShaped' />
  </row>
  <row>
    <key row='1' col='0' code='4' legend='A' winKey='A' isProgrammable='1' />
    <key row='1' col='1' code='5' legend='B' winKey='B' isProgrammable='1' />
    <key row='1' col='2' code='6' legend='C' winKey='C' isProgrammable='1' />
  </row>
  <row>
    <key row='2' col='0' code='7' legend='D' winKey='D' isProgrammable='1' />
    <key row='2' col='1' code='8' legend='E' winKey='E' isProgrammable='1' />
    <key row='2' col='2' code='9' legend='F' winKey='F' isProgrammable='1' />
  </row>
  <row>
    <key row='3' col='0' code='10' legend='G' winKey='G' isProgrammable='1' />
    <key row='3' col='1' code='11' legend='H' winKey='H' isProgrammable='1' />
    <key row='3' col='2' code='225' legend='Left Shift' winKey='LShiftKey' isProgrammable='1' />
  </row>
  <hiddenMappings>
    <key code='225' label='Shift' winKey='ShiftKey' />
    <key code='241' label='Disabled' winKey='F24' />
  </hiddenMappings>
</keyboard>";

        /// <summary>
        /// Each call parses a new copy from the string, so changes a test makes to one definition
        /// never reach another.
        /// </summary>
        public static KeyboardDefinition ReadSmall()
        {
            return KeyboardDefinitionReader.Read(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(Small))));
        }
    }
}
