/*
 * Drives the programmer's main window end to end through a ProgrammerWindow, which starts it over
 * a temporary program folder and a stub folder whose files the tests write and read. Each test
 * acts as a user would: it invokes protected key and mouse handlers through reflection, sets combo
 * boxes or clicks buttons. It then checks the form's private fields, the keys' sequences and hits,
 * or the files the stub folder collects, such as keys, groups, map name, flash and mode. Work that
 * finishes on the message loop, such as watcher reloads, hooked events or the upgrade, is waited
 * for with PumpUntil before asserting.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Programmer;
using Xunit;

namespace Torrovik.Tests
{
    /// <summary>
    /// The program's jobs through the main window, over the stand-ins.
    /// </summary>
    public class ProgrammerTests
    {
        // F13, the programmable block's first key, lies 23.2 units from the left in row 1, at 50
        // pixels a unit; F14 is next to it.
        const int F13X = 1185, F14X = 1235, BlockY = 75;

        /// <summary>
        /// Calls the protected handler named by method through reflection; the call is virtual, so
        /// an override in the control's own class runs, just as if the key event had arrived with
        /// focus.
        /// </summary>
        static void Key(Control control, string method, Keys keys)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(keys) });
        }

        static string[] MacroRows(ProgrammerWindow window)
        {
            // The macro list control holds its ListView as its first child; each row becomes its
            // sub-item texts joined by '|', so row 1, column 22, F13 and its sequence text give
            // "1:22|F13|a+b".
            var list = (ListView)window.Get<ControlMacroList>("controlMacroList").Controls[0];
            return list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        [Fact]
        public void StartShowsTheDefinitionAndTheConnectedKeyboard()
        {
            using (var window = new ProgrammerWindow())
            {
                // The six rows and sixteen programmable keys come from the shipped definition
                // copied into the program folder; the names below come from the product, serial
                // and map name files written into the stub folder.
                Assert.Equal(6, window.Keyboard.Rows.Count);
                Assert.Equal(16, window.Keyboard.AllKeys().Count(k => k.IsProgrammable));
                // The keyboard list shows product and serial as "product (serial)".
                Assert.Equal("Torrovik Keyboard (SN42)", window.Get<ComboBox>("comboBoxKeyboards").Text);
                Assert.Equal("Torrovik Keyboard", window.Get<Label>("labelProductName").Text);
                Assert.Equal("Factory", window.Get<Label>("labelMapName").Text);
            }
        }

        [Fact]
        public void ChoosingADefinitionShowsItAndRebuildsTheMacroList()
        {
            using (var window = new ProgrammerWindow())
            {
                var layout = Path.Combine(window.Root, "macro.xml");
                window.Keyboard.SetSequence(window.KeyNamed("F13"), "4;5");
                // Saving and reopening gives the macro list F13's row, so the empty list at the
                // end shows that the list was rebuilt.
                window.Form.SaveLayout(layout);
                window.Form.OpenLayout(layout);
                Assert.Equal(new[] { "1:22|F13|a+b" }, MacroRows(window));

                File.WriteAllText(Path.Combine(window.Root, "Definitions", "Small.xml"), Definitions.Small);
                var definitions = window.Get<ComboBox>("comboBoxDefinitions");
                // The item is added by hand because the list was filled at start, before Small.xml
                // existed, and SelectedItem ignores a value that is not among the items; selecting
                // it is what loads the definition.
                definitions.Items.Add("Small");
                definitions.SelectedItem = "Small";

                Assert.Equal(4, window.Keyboard.Rows.Count);
                // Small has four rows, and none of the old macros carry over.
                Assert.Empty(MacroRows(window));
            }
        }

        [Fact]
        public void EditorSetsTheSelectedKeysSequenceAndMacroRow()
        {
            using (var window = new ProgrammerWindow())
            {
                // Clicking the centre of F13 selects that key, so the editor works on its
                // sequence.
                window.Click(F13X, BlockY);
                var editor = window.Get<SequenceEditor>("sequenceEditor");
                var mapped = window.Get<ComboBox>("comboBoxMappedKeys");

                // Each call adds one entry: a shifted letter, a plain letter, a Ctrl chord and a
                // Ctrl+Alt chord, which the expected row shows as H, e, Ctrl+C and €.
                Key(editor, "OnKeyDown", Keys.H | Keys.Shift);
                Key(editor, "OnKeyDown", Keys.E);
                Key(editor, "OnKeyDown", Keys.C | Keys.Control);
                Key(editor, "OnKeyDown", Keys.D4 | Keys.Control | Keys.Alt);
                // Shift pressed and released alone: the hook's events say which Shift it was.
                window.Stub.Write("events", "down 0xA0\nup 0xA0\n");
                Key(editor, "OnKeyDown", Keys.ShiftKey | Keys.Shift);
                Key(editor, "OnKeyUp", Keys.ShiftKey);
                // Tab is entered through the mapped-key list and the Add button, not as a key
                // press.
                mapped.SelectedItem = mapped.Items.Cast<KeyMapping>().Single(m => m.Key == Keys.Tab);
                window.Get<Button>("buttonAddKey").PerformClick();
                // Escape and Backspace follow Tab, and the expected row goes from Tab straight to
                // the pause, so neither leaves an entry.
                Key(editor, "OnKeyDown", Keys.Escape);
                Key(editor, "OnKeyDown", Keys.Back);
                var pause = window.Get<NumericUpDown>("numericUpDownPause");
                // The pause is set to the control's upper limit, which the row shows as 2230 ms.
                pause.Value = pause.Maximum;
                window.Get<Button>("buttonPause").PerformClick();

                // The stored sequence is the codes joined with ';': twelve codes for the seven
                // entries in the row.
                Assert.Equal("225;11;8;224;6;230;33;225;225;43;240;223", window.KeyNamed("F13").Sequence);
                Assert.Equal(new[] { "1:22|F13|H+e+Ctrl+C+€+Shift+Tab+Pause 2230 ms" }, MacroRows(window));
            }
        }

        [Fact]
        public void LayoutSavedAndOpenedGivesTheSameKeysAndReloadsWhenChanged()
        {
            using (var window = new ProgrammerWindow())
            {
                var layout = Path.Combine(window.Root, "saved.xml");
                var f13 = window.KeyNamed("F13");
                // Three changes must survive the save and open: a sequence, a colour and the
                // F14–F15 group.
                window.Keyboard.SetSequence(f13, "224;4");
                f13.Color = System.Drawing.Color.FromArgb(255, 0, 200, 138);
                KeyGrouper.Apply(window.Keyboard, window.KeyNamed("F14"), window.KeyNamed("F15"));
                window.Form.SaveLayout(layout);

                window.Form.OpenLayout(layout);
                var reloads = 0;
                // The watcher is read after OpenLayout, so the counter is attached to the one that
                // call left in the field and the open itself is not counted.
                window.Get<Watcher>("_watcher").FileChanged += (sender, e) => reloads++;
                // Reopening rebuilds the keys, so F13 is looked up again instead of reusing the
                // old reference.
                f13 = window.KeyNamed("F13");
                Assert.Equal("224;4", f13.Sequence);
                // Colours are compared by ToArgb because Color equality also compares names and
                // known-colour state, which a colour read back from the file need not share.
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 200, 138).ToArgb(), f13.Color.Value.ToArgb());
                // Grouping widened F14 to two units and made it F15's parent.
                Assert.Equal(2, window.KeyNamed("F14").Width);
                Assert.Same(window.KeyNamed("F14"), window.KeyNamed("F15").GroupedWithItem);

                // Renaming the key in the file is the change the watcher must pick up; the
                // sequence stays with the key under its new legend.
                File.WriteAllText(layout, File.ReadAllText(layout).Replace("label=\"F13\"", "label=\"Copy\""));
                ProgrammerWindow.PumpUntil(() => window.Keyboard.AllKeys().Any(k => k.Legend == "Copy"));
                Assert.Equal("224;4", window.KeyNamed("Copy").Sequence);
                // One write, one reload, also after the reload.
                File.WriteAllText(layout, File.ReadAllText(layout).Replace("label=\"Copy\"", "label=\"Paste\""));
                ProgrammerWindow.PumpUntil(() => window.Keyboard.AllKeys().Any(k => k.Legend == "Paste"));
                // Pumping for 1500 ms on a condition that never holds lets any extra reload arrive
                // before the count is checked.
                ProgrammerWindow.PumpUntil(() => false, 1500);
                Assert.Equal(2, reloads);

                // A change seen after the file is gone ends without waiting for it to come free.
                File.Delete(layout);
                var changed = typeof(Watcher).GetMethod("Watcher_Changed", BindingFlags.NonPublic | BindingFlags.Instance);
                // The handler is called directly, on a worker thread, with a change event for the
                // deleted file, so a handler that kept waiting would fail the three-second Wait
                // instead of hanging the test.
                var handled = System.Threading.Tasks.Task.Run(() => changed.Invoke(window.Get<Watcher>("_watcher"), new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Changed, window.Root, "saved.xml") }));
                Assert.True(handled.Wait(3000));
                // The missing file gives no reload.
                Assert.Equal(2, reloads);
            }
        }

        [Fact]
        public void ProgramKeyboardSendsTheLayoutToTheKeyboard()
        {
            using (var window = new ProgrammerWindow())
            {
                // Three kinds of key go out: F13 as a macro, F14 disabled through the editor, and
                // F15 untouched with its default code.
                window.Keyboard.SetSequence(window.KeyNamed("F13"), "224;6");
                window.Click(F14X, BlockY);
                var mapped = window.Get<ComboBox>("comboBoxMappedKeys");
                mapped.SelectedItem = mapped.Items.Cast<KeyMapping>().Single(m => m.Label == "Disabled");
                window.Get<Button>("buttonAddKey").PerformClick();
                // F17 and F18 sit in row 2 at columns 22 and 23, as the groups file shows.
                KeyGrouper.Apply(window.Keyboard, window.KeyNamed("F17"), window.KeyNamed("F18"));

                window.Get<Button>("buttonProgram").PerformClick();

                // The keys file holds one line per programmable key; Split leaves an empty last
                // entry after the final newline, which the count skips.
                var keys = window.Stub.Read("keys").Split('\n');
                Assert.Contains("col=22 row=1 macro=0 codes=224,6", keys);
                Assert.Contains("col=23 row=1 type=128 code=0", keys);
                Assert.Contains("col=24 row=1 type=0 code=106", keys);
                Assert.Equal(16, keys.Count(k => k.Length > 0));
                Assert.Equal("col=23 row=2 parent=22,2\n", window.Stub.Read("groups"));
                // The map name written is no longer the Factory name read at start.
                Assert.Equal("UK Full Size", window.Stub.Read("mapname").Trim());
            }
        }

        [Fact]
        public void UpgradeFlashesTheLatestFirmwareToTheBootloader()
        {
            using (var window = new ProgrammerWindow())
            {
                // A 3000-byte image, written below as the newer firmware.
                var image = DfuFile.Pattern(3000);
                // Windows tells the window that a device came or went.
                void DeviceChanged() => typeof(Form1).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(window.Form, new object[] { Message.Create(window.Form.Handle, 0x0219, System.IntPtr.Zero, System.IntPtr.Zero) });
                // Removing the folder makes the first upgrade fail.
                Directory.Delete(Path.Combine(window.Root, "Firmwares"));

                window.Get<TabControl>("tabControl").SelectedTab = window.Get<TabPage>("tabPageUpgrade");
                var upgrade = window.Get<ControlUpgrade>("controlUpgrade");
                ((Button)upgrade.Controls.Find("buttonUpgrade", true)[0]).PerformClick();
                // The upgrade button puts the keyboard into DFU mode, and the device-change
                // message then tells the window that the device changed.
                Assert.Equal("dfu", window.Stub.Read("mode").Trim());
                DeviceChanged();

                // With no firmware folder the upgrade fails with a message, and the next one runs.
                ProgrammerWindow.PumpUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Modal));
                // The failure shows as a modal form; Invoke closes it on the thread that owns it.
                var message = Application.OpenForms.Cast<Form>().Single(f => f.Modal);
                message.Invoke(new System.Action(message.Close));
                // The upgrade panel showing again means the control is ready for another run,
                // while the keyboard is still in DFU mode.
                ProgrammerWindow.PumpUntil(() => upgrade.Controls.Find("panelUpgradeNow", true)[0].Visible);
                Assert.Equal("dfu", window.Stub.Read("mode").Trim());
                Directory.CreateDirectory(Path.Combine(window.Root, "Firmwares"));
                DfuFile.Write(Path.Combine(window.Root, "Firmwares", "DEL984_2.dfu"), "Old", (0x08008000u, DfuFile.Pattern(10)));
                // The two files differ only in the number after the underscore, and the image
                // expected in flash is the one in _10, so 10 must rank above 2 as a number, though
                // as text "10" sorts before "2".
                DfuFile.Write(Path.Combine(window.Root, "Firmwares", "DEL984_10.dfu"), "New", (0x08008000u, image));
                DeviceChanged();

                // Flashing can take long, so this waits up to 20 seconds for keyboard mode.
                ProgrammerWindow.PumpUntil(() => window.Stub.Read("mode").Trim() == "keyboard", 20000);
                ProgrammerWindow.PumpUntil(() => upgrade.Controls.Find("panelUpgradeNow", true)[0].Visible);

                var flash = window.Stub.Read("flash");
                // The flash dump lists an address and its bytes in hex; the first line must hold
                // the image's first 16 bytes at 08008000.
                Assert.Contains("08008000: " + string.Join(" ", image.Take(16).Select(b => b.ToString("X2"))), flash);
                // 0xBB0 is offset 2992, so only 3000 − 2992 = 8 bytes remain; the line at
                // 0x08008000 + 0xBB0 = 08008BB0 checks that the short last block was written too.
                Assert.Contains("08008BB0: " + string.Join(" ", image.Skip(0xBB0).Take(8).Select(b => b.ToString("X2"))), flash);
            }
        }

        [Fact]
        public void TestTabCountsHookedKeyEventsOnMatchingKeys()
        {
            using (var window = new ProgrammerWindow())
            {
                window.Keyboard.SetSequence(window.KeyNamed("F16"), "224;4");
                var tabs = window.Get<TabControl>("tabControl");
                tabs.SelectedTab = window.Get<TabPage>("tabPageTest");
                // A short pump lets the test tab start up before events arrive.
                ProgrammerWindow.PumpUntil(() => false, 200);

                // Events are down and up lines with a hex key code; one pair is nested inside
                // another, and one down is repeated.
                window.Stub.Write("events", "down 0x41\nup 0x41\ndown 0x7C\nup 0x7C\ndown 0xA2\ndown 0x41\nup 0x41\nup 0xA2\n"
                    + "down 0x42\ndown 0x42\nup 0x42\ndown 0x43\nup 0x43\n");
                // C's events come last, so once C has a hit the rest have been counted.
                ProgrammerWindow.PumpUntil(() => window.KeyNamed("C").Hit > 0);

                Assert.Equal(1, window.KeyNamed("A").Hit);
                Assert.Equal(1, window.KeyNamed("F13").Hit);
                // F16 has no events of its own; its hit comes from the sequence set above.
                Assert.Equal(1, window.KeyNamed("F16").Hit);
                // A key held down repeats its key down, and is still one hit.
                Assert.Equal(1, window.KeyNamed("B").Hit);
                Assert.Equal(1, window.KeyNamed("C").Hit);
            }
        }
    }
}
