/*
 * Tests for the core model over the small definition in Definitions: reading a definition, saving
 * and loading a layout, grouping neighbouring keys, selecting keys by mouse on the keyboard
 * control, and converting key sequences. Each test builds fresh keyboards, so grouping and key
 * edits in one test never reach another. KeyAt takes the column first, then the row.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Sequence;
using Xunit;

namespace Torrovik.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Every call reads the definition anew, so each keyboard has its own keys.
        /// </summary>
        static ControlKeyboard Keyboard()
        {
            var keyboard = new ControlKeyboard();
            keyboard.SetDefinition(Definitions.ReadSmall());
            return keyboard;
        }

        [Fact]
        public void DefinitionReaderBuildsRowsAndMappings()
        {
            var definition = Definitions.ReadSmall();

            Assert.Equal(4, definition.Rows.Count);
            Assert.Equal(0.5, definition.Rows[0].Margin);
            Assert.IsType<Spacer>(definition.Rows[0].Items[1]);
            // Items count spacers too, so Enter is the fourth item of row 0, after Esc, the spacer
            // and 1.
            var enter = (Key)definition.Rows[0].Items[3];
            Assert.Equal(Attributes.LShaped, enter.Attributes);
            Assert.Equal(2, enter.Height);
            Assert.False(enter.IsProgrammable);
            Assert.True(((Key)definition.Rows[1].Items[0]).IsProgrammable);

            Assert.Equal("!", definition.Map(Keys.D1 | Keys.Shift).Label);
            // The combo's sequence is the Shift code from the hidden mappings followed by the
            // key's own code: 225, then 30.
            Assert.Equal(new[] { 225, 30 }, definition.Map(Keys.D1 | Keys.Shift).KeycodeSequence);
            // F24 and ShiftKey resolve through the hidden mappings, which have no key drawn on the
            // board.
            Assert.Equal("Disabled", definition.Map(Keys.F24).Label);
            Assert.Equal("Shift", definition.Map(Keys.ShiftKey).Label);
            // An unmapped key yields a mapping with no label and an empty sequence rather than
            // null.
            Assert.Null(definition.Map(Keys.F13).Label);
            Assert.Empty(definition.Map(Keys.F13).KeycodeSequence);
            // Code 225 belongs both to the Left Shift key and to the hidden Shift entry, and the
            // lookup gives the key's label; an unknown code yields null.
            Assert.Equal("Left Shift", definition.GetMappingForCodeSequence(new[] { 225 }).Label);
            Assert.Null(definition.GetMappingForCodeSequence(new[] { 99 }));
        }

        [Fact]
        public void LayoutWrittenAndReadBackKeepsKeysAndGroups()
        {
            var keyboard = Keyboard();
            // Grouping A with B makes A the anchor, two units wide, which the layout has to carry
            // over.
            KeyGrouper.Apply(keyboard, keyboard.KeyAt(0, 1), keyboard.KeyAt(1, 1));
            var a = keyboard.KeyAt(0, 1);
            a.Legend = "Macro";
            a.Code = 0x2B;
            a.Sequence = "224;4";
            a.Color = Color.FromArgb(255, 0, 200, 138);
            var stream = new MemoryStream();
            keyboard.SaveLayout(stream);

            // A group with a position where this keyboard has no key is left out.
            var text = System.Text.Encoding.UTF8.GetString(stream.ToArray()).Replace("</keys>", "<key r='3' c='1' groupedWith='5:3:1' /></keys>");

            // Loading into a second keyboard of the same definition shows what the layout text
            // alone carries.
            var other = Keyboard();
            other.LoadLayout(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));

            var read = other.KeyAt(0, 1);
            Assert.Equal("Macro", read.Legend);
            Assert.Equal(0x2B, read.Code);
            Assert.Equal("224;4", read.Sequence);
            // Colours compare by ARGB because Color equality also looks at how the colour was
            // created.
            Assert.Equal(a.Color.Value.ToArgb(), read.Color.Value.ToArgb());
            Assert.Equal(2, read.Width);
            Assert.Same(read, other.KeyAt(1, 1).GroupedWithItem);
            Assert.Equal(NeighbourPosition.Left, other.KeyAt(1, 1).GroupedWith);
            Assert.Equal(NeighbourPosition.None, other.KeyAt(1, 3).GroupedWith);
        }

        [Fact]
        public void GrouperMergesNeighboursAndUndoesTheGroup()
        {
            var keyboard = Keyboard();
            Key At(int c, int r) => keyboard.KeyAt(c, r);

            // The anchor is the upper-left key whatever order the two are given in: here B comes
            // first, yet A widens.
            KeyGrouper.Apply(keyboard, At(1, 1), At(0, 1));
            Assert.Equal(2, At(0, 1).Width);
            Assert.Equal(NeighbourPosition.Left, At(1, 1).GroupedWith);

            KeyGrouper.Apply(keyboard, At(2, 1), At(2, 2));
            Assert.Equal(2, At(2, 1).Height);
            Assert.Equal(NeighbourPosition.Above, At(2, 2).GroupedWith);

            // Already grouped, not neighbours, and a diagonal block holding a grouped key: nothing
            // changes.
            KeyGrouper.Apply(keyboard, At(1, 1), At(1, 2));
            KeyGrouper.Apply(keyboard, At(0, 2), At(2, 3));
            KeyGrouper.Apply(keyboard, At(1, 2), At(2, 3));
            Assert.Equal(NeighbourPosition.None, At(1, 2).GroupedWith);
            Assert.Equal(NeighbourPosition.None, At(2, 3).GroupedWith);
            Assert.Same(At(2, 1), At(2, 2).GroupedWithItem);
            Assert.Equal(1, At(1, 2).Width);

            // H and D span a two by two block: D becomes the anchor two units each way, E points
            // to D, and H, diagonal to D, is marked Each.
            KeyGrouper.Apply(keyboard, At(1, 3), At(0, 2));
            Assert.Equal(2, At(0, 2).Width);
            Assert.Equal(2, At(0, 2).Height);
            Assert.Equal(NeighbourPosition.Each, At(1, 3).GroupedWith);
            Assert.Same(At(0, 2), At(1, 2).GroupedWithItem);

            // Applying the anchor to itself dissolves its group: it returns to one unit and every
            // former member is freed.
            KeyGrouper.Apply(keyboard, At(0, 2), At(0, 2));
            Assert.Equal(1, At(0, 2).Width);
            Assert.Equal(1, At(0, 2).Height);
            Assert.True(new[] { At(1, 2), At(0, 3), At(1, 3) }.All(k => k.GroupedWith == NeighbourPosition.None && k.GroupedWithItem == null));
        }

        [Fact]
        public void ClickOnAProgrammableKeyRaisesKeyPressed()
        {
            var keyboard = Keyboard();
            KeyPressedEventArgs pressed = null;
            keyboard.KeyPressed += (s, e) => pressed = e;
            // OnMouseClick is protected, so clicks are simulated by invoking it through
            // reflection.
            var click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);

            // The two clicks land on B and then D; the event reports the key selected before and
            // the one just clicked.
            click.Invoke(keyboard, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 75, 75, 0) });
            click.Invoke(keyboard, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 25, 125, 0) });

            Assert.Same(keyboard.KeyAt(1, 1), pressed.Original);
            Assert.Same(keyboard.KeyAt(0, 2), pressed.Current);
            Assert.False(pressed.Shift);
            Assert.True(keyboard.KeyAt(0, 2).Selected);
            Assert.False(keyboard.KeyAt(1, 1).Selected);

            // Esc is not programmable.
            pressed = null;
            click.Invoke(keyboard, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 30, 25, 0) });
            Assert.Null(pressed);
        }

        [Fact]
        public void DeviceSequenceConvertsBothWays()
        {
            // A lone modifier is written as that code twice, and two modifiers ahead of a key come
            // out as one code; converting back restores the original groups.
            var application = new[] { new[] { 225, 4 }, new[] { 225 }, new[] { 224, 226, 5 }, new[] { 6 } };

            var device = application.ToDeviceSequence();

            Assert.Equal("225;4;225;225;230;5;6", device);
            Assert.Equal(application, device.Split(';').Select(int.Parse).ToArray().ToApplicationSequence());
        }
    }
}
