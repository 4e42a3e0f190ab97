/*
 * Ties a keyboard definition file, an optional layout file and the connected keyboards together in
 * one window. Choosing a definition reads it into the shared provider and the keyboard control.
 * Opening a layout reads that definition again and then applies the layout, and a file watcher
 * repeats the open whenever the layout file changes. Windows device-change messages start searches
 * whose results arrive through DeviceManager's Changed event and fill the keyboard list. Program
 * writes every programmable key and every group of the on-screen keyboard to the active device,
 * and clicking a key fills the key editors, whose handlers write changes back to that key.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Device;
using Torrovik.Keyboard.Core.Reader;
using Torrovik.Keyboard.Core.Sequence;

namespace Torrovik.Keyboard.Programmer
{
    /// <summary>
    /// The main window: the chosen keyboard definition, the connected keyboards, the selected key's
    /// editor and the macro list, test and upgrade tabs.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Windows message sent when devices arrive or leave; WndProc answers it with a fresh
        /// search for keyboards and for bootloaders.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;

        private readonly PathManager _pathManager;
        private readonly KeyboardDefinitionProvider _definitionProvider;
        /// <summary>
        /// Follows at most one layout file at a time; Watch(null) stops it, and its FileChanged
        /// event drives the reload in Watcher_FileChanged.
        /// </summary>
        private readonly Watcher _watcher = new Watcher();

        private string _definitionPath;
        /// <summary>
        /// Null until a layout is opened or saved, and reset whenever another definition is chosen;
        /// while set, it names the map that Program commits and is the file reloaded on change.
        /// </summary>
        private string _layoutPath;
        /// <summary>
        /// The key the editors act on; null disables them, and every editor handler checks it
        /// before writing.
        /// </summary>
        private Key _selectedKey;
        // Set while the selected key is shown, so the editors do not write it back.
        private bool _showingKey;

        public Form1()
        {
            // Both services come from the container Program exposes, which must exist before the
            // form is built; GetRequiredService throws if either is not registered.
            _pathManager = Program.ServiceProvider.GetRequiredService<PathManager>();
            _definitionProvider = Program.ServiceProvider.GetRequiredService<KeyboardDefinitionProvider>();
            InitializeComponent();

            controlMacroList.Initialise(keyboard);
            controlTest.Initialise(keyboard);
            DeviceManager.Instance.Changed += DeviceManager_Changed;
            _watcher.FileChanged += Watcher_FileChanged;
            // Starts with no key chosen, so the key group box stays disabled until a key is
            // clicked.
            ShowKey(null);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Definitions are listed by sorted path, so A.xml shows before B.xml; choosing index 0
            // below raises SelectedIndexChanged and so loads the first one. With no XML files
            // nothing is selected and no definition is loaded.
            foreach (var path in Directory.GetFiles(_pathManager.Definitions, "*.xml").OrderBy(p => p))
            {
                comboBoxDefinitions.Items.Add(Path.GetFileNameWithoutExtension(path));
            }

            if (comboBoxDefinitions.Items.Count > 0)
            {
                comboBoxDefinitions.SelectedIndex = 0;
            }

            // A delay of zero searches at once; the keyboards found arrive through
            // DeviceManager_Changed rather than as a return value.
            DeviceManager.Instance.Search(0);
            controlUpgrade.Search();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // DeviceManager.Instance outlives the form, so the handler is detached to stop it
            // calling into a closed window.
            DeviceManager.Instance.Changed -= DeviceManager_Changed;
            controlTest.Deactivate();
            // The log's worker is a foreground thread and keeps the process alive otherwise.
            DfuWinUsb.DebugLog.StopThread();
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so the message is processed normally whatever the
            // search below does.
            base.WndProc(ref m);

            if (m.Msg == WM_DEVICECHANGE)
            {
                // Gives the device time to settle before it is looked for.
                DeviceManager.Instance.Search(1000);
                controlUpgrade.Search(1000);
            }
        }

        #region Definitions and layouts

        private void comboBoxDefinitions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo box shows names without extension, so the path is rebuilt from the
            // definitions folder; for example Small becomes Small.xml in that folder.
            _definitionPath = Path.Combine(_pathManager.Definitions, comboBoxDefinitions.Text + ".xml");
            // A new definition drops the layout in use and stops watching it, so later changes to
            // that file reload nothing.
            _layoutPath = null;
            _watcher.Watch(null);
            LoadDefinition();
        }

        /// <summary>
        /// Reads the chosen definition afresh, so a layout opened after it starts from clean keys.
        /// </summary>
        private void LoadDefinition()
        {
            KeyboardDefinition definition;
            using (var reader = new StreamReader(_definitionPath))
            {
                definition = KeyboardDefinitionReader.Read(reader);
            }

            _definitionProvider.Set(definition);
            keyboard.SetDefinition(definition);
            // Keys of the old definition are gone, so the selection and the editors showing it are
            // cleared.
            ShowKey(null);

            comboBoxMappedKeys.Items.Clear();
            // Only plain keys are offered for adding to a sequence: a mapping for D1 is listed,
            // one for D1 with Shift (the "!" combo) is not.
            foreach (var mapping in definition.KeyMapping.Where(m => (m.Key & Keys.Modifiers) == Keys.None))
            {
                comboBoxMappedKeys.Items.Add(new KeyMapping { Key = mapping.Key, Label = mapping.Value.Label });
            }
        }

        internal void OpenLayout(string path)
        {
            // The watcher's reload also comes through here, so the layout on disk replaces the
            // current keys rather than being merged into them.
            LoadDefinition();
            using (var stream = File.OpenRead(path))
            {
                keyboard.LoadLayout(stream);
            }

            UseLayout(path);
        }

        internal void SaveLayout(string path)
        {
            // File.Create replaces an existing file, so saving over a layout rewrites it whole.
            using (var stream = File.Create(path))
            {
                keyboard.SaveLayout(stream);
            }

            UseLayout(path);
        }

        private void UseLayout(string path)
        {
            // The watcher already follows the layout in use, so a reload or a save over it keeps it.
            if (path != _layoutPath)
            {
                _layoutPath = path;
                _watcher.Watch(path);
            }

            // The title shows the layout's file name, for example "Keyboard Programmer - Gaming"
            // for Gaming.xml.
            Text = $"Keyboard Programmer - {Path.GetFileNameWithoutExtension(path)}";
        }

        private void Watcher_FileChanged(object sender, EventArgs e)
        {
            // Raised on the watcher's thread; the layout is read again on the UI thread.
            BeginInvoke(new Action(() => OpenLayout(_layoutPath)));
        }

        private void buttonOpenLayout_Click(object sender, EventArgs e)
        {
            // Both dialogs start in the layouts folder and show only XML files; a cancelled dialog
            // changes nothing.
            using (var dialog = new OpenFileDialog { InitialDirectory = _pathManager.Layouts, Filter = "Layouts (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OpenLayout(dialog.FileName);
                }
            }
        }

        private void buttonSaveLayout_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { InitialDirectory = _pathManager.Layouts, Filter = "Layouts (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    SaveLayout(dialog.FileName);
                }
            }
        }

        #endregion

        #region Keyboards

        private void DeviceManager_Changed(object sender, DeviceChangeEventArgs e)
        {
            // Removals are handled before additions, so a device reported as both removed and
            // added under the same path ends up listed once.
            foreach (var device in e.Removed)
            {
                var item = comboBoxKeyboards.Items.Cast<KeyboardItem>().FirstOrDefault(x => x.Path == device.Path);
                comboBoxKeyboards.Items.Remove(item);
            }

            foreach (var device in e.Added)
            {
                comboBoxKeyboards.Items.Add(new KeyboardItem(device.Path, device.ProductName, device.SerialNumber));
            }

            // When nothing is selected yet, choosing the first keyboard raises
            // SelectedIndexChanged, which makes it the active device; an emptied list instead
            // clears the text and labels and disables Program.
            if (comboBoxKeyboards.SelectedItem == null && comboBoxKeyboards.Items.Count > 0)
            {
                comboBoxKeyboards.SelectedIndex = 0;
            }
            else if (comboBoxKeyboards.Items.Count == 0)
            {
                comboBoxKeyboards.Text = string.Empty;
                ShowDevice(null);
            }
        }

        private void comboBoxKeyboards_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = comboBoxKeyboards.SelectedItem as KeyboardItem;
            // SetActiveDevice returns the device it made active, whose details are then shown;
            // with no item selected the labels are blanked.
            ShowDevice(item == null ? null : DeviceManager.Instance.SetActiveDevice(item.Path));
        }

        private void ShowDevice(Core.Device.Device device)
        {
            labelProductName.Text = device?.ProductName;
            labelSerialNumber.Text = device?.SerialNumber;
            labelFirmware.Text = device?.Firmware;
            labelMapName.Text = device?.MapName;
            buttonProgram.Enabled = device != null;
        }

        /// <summary>
        /// Blanks the map, sends every programmable key and every group, then commits the map
        /// under the layout's name.
        /// </summary>
        private void buttonProgram_Click(object sender, EventArgs e)
        {
            // Nothing is written unless the active device can be opened.
            var device = DeviceManager.Instance.ActiveDevice;
            if (device == null || !device.Open())
            {
                return;
            }

            // The map name is the layout's file name, or the definition name when no layout has
            // been opened or saved.
            var name = _layoutPath != null ? Path.GetFileNameWithoutExtension(_layoutPath) : comboBoxDefinitions.Text;
            // Macro slots are numbered in the order programmable keys are visited: the first key
            // with a macro gets slot 0, the next slot 1.
            byte macroIndex = 0;

            // The map is blanked first, so the device ends up holding only the keys and groups
            // sent below.
            device.ResetToBlank();
            foreach (var key in keyboard.AllKeys().Where(k => k.IsProgrammable))
            {
                // A sequence such as "224;4" becomes the codes 224 and 4; empty entries are
                // dropped, a null sequence gives no codes, and byte.Parse throws on an entry that
                // is not a number from 0 to 255.
                var codes = (key.Sequence ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();

                // As the editor reads it: the Disabled code alone is stored as a modifier, twice.
                var sequence = codes.Select(c => (int)c).ToArray().ToApplicationSequence();
                // Trace: a sequence stored as the Disabled code twice converts to one group
                // holding that code, so the key is sent as disabled with code 0 instead of as a
                // macro.
                if (sequence.Length == 1 && sequence[0].SequenceEqual(new int[] { KeyCodes.Reserved.Disabled }))
                {
                    device.SetKeyCode((byte)key.Column, (byte)key.Row, Core.Device.Device.KeyType.Disabled, 0);
                }
                else if (codes.Length > 0)
                {
                    // Any other non-empty sequence goes to the device as a macro carrying the
                    // stored codes unchanged.
                    device.SetKeyMacro(macroIndex++, (byte)key.Column, (byte)key.Row, codes);
                }
                else
                {
                    // A key with no sequence is sent as a normal key with its definition code.
                    device.SetKeyCode((byte)key.Column, (byte)key.Row, Core.Device.Device.KeyType.Normal, key.Code);
                }
            }

            // Groups are sent after every key is set; GroupedWithItem holds the anchor key, and
            // the type test skips keys that have none.
            foreach (var key in keyboard.AllKeys().Where(k => k.GroupedWithItem is Key))
            {
                var anchor = (Key)key.GroupedWithItem;
                device.SetKeyGroup((byte)key.Column, (byte)key.Row, (byte)anchor.Column, (byte)anchor.Row);
            }

            // The label takes the committed name directly rather than reading it back from the
            // device.
            device.Commit(name);
            device.Close();
            labelMapName.Text = name;
        }

        #endregion

        #region Selected key

        private void keyboard_KeyPressed(object sender, KeyPressedEventArgs e)
        {
            // A Shift click with an earlier selection hands both keys to KeyGrouper to group the
            // block between them; without Shift only the selection moves.
            if (e.Shift && e.Original != null)
            {
                KeyGrouper.Apply(keyboard, e.Original, e.Current);
            }

            // The editors follow whichever key the control now marks as selected, or none.
            ShowKey(keyboard.AllKeys().FirstOrDefault(k => k.Selected));
        }

        private void ShowKey(Key key)
        {
            _showingKey = true;
            _selectedKey = key;
            groupBoxKey.Enabled = key != null;
            sequenceEditor.Sequence = key?.Sequence ?? string.Empty;
            textBoxLegend.Text = key?.Legend ?? string.Empty;
            // Colours are matched by ARGB value because Color equality also compares names; a key
            // with no colour, or one outside the palette, leaves no colour selected.
            colorPicker.SelectedItem = colorPicker.Items.Cast<ColorPicker.PlasticColor>().FirstOrDefault(c => c.Color.ToArgb() == key?.Color?.ToArgb());
            _showingKey = false;
        }

        private void sequenceEditor_Changed(object sender, EventArgs e)
        {
            if (_selectedKey != null && !_showingKey)
            {
                keyboard.SetSequence(_selectedKey, sequenceEditor.Sequence);
            }
        }

        private void textBoxLegend_TextChanged(object sender, EventArgs e)
        {
            if (_selectedKey != null && !_showingKey)
            {
                _selectedKey.Legend = textBoxLegend.Text;
                // Invalidate makes the control repaint so the new legend shows at once; the colour
                // handler does the same.
                keyboard.Invalidate();
            }
        }

        private void colorPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_selectedKey != null && !_showingKey && colorPicker.SelectedItem is ColorPicker.PlasticColor color)
            {
                _selectedKey.Color = color.Color;
                keyboard.Invalidate();
            }
        }

        private void buttonPause_Click(object sender, EventArgs e)
        {
            // The pause length comes from the numeric box, its decimal value truncated to int.
            sequenceEditor.AddPause((int)numericUpDownPause.Value);
        }

        private void buttonAddKey_Click(object sender, EventArgs e)
        {
            if (comboBoxMappedKeys.SelectedItem is KeyMapping mapping)
            {
                // The sequence editor gets the key's Keys name, for example "A" or "D1".
                sequenceEditor.Add(mapping.Key.ToString());
            }
        }

        #endregion

        #region Tabs

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The test control is active only while its tab is shown; leaving the tab, and closing
            // the form, deactivates it.
            if (tabControl.SelectedTab == tabPageTest)
            {
                controlTest.Activate();
            }
            else
            {
                controlTest.Deactivate();
            }
        }

        private void controlUpgrade_DfuFound(object sender, DfuEventArgs e)
        {
            // An upgrade starts by itself as soon as a search reports at least one DFU device.
            if (e.Found > 0)
            {
                controlUpgrade.Perform();
            }
        }

        #endregion
    }
}
