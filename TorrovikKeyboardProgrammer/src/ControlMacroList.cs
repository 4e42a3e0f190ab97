/*
 * Lists every key of the attached keyboard that has a device sequence, one row each with location,
 * legend and decoded macro text. Initialise subscribes to the keyboard's KeySequenceChanged event,
 * and the handler rebuilds the whole list from the keyboard rows each time, so the list stays
 * empty until the first such event.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Torrovik.Keyboard.Programmer
{
    public partial class ControlMacroList : UserControl
    {
        private readonly InternationalLayouts.SequenceItemFactory _sequenceItemFactory;
        private Core.ControlKeyboard _keyboardCtrl;

        public ControlMacroList()
        {
            _sequenceItemFactory = Program.ServiceProvider.GetRequiredService<InternationalLayouts.SequenceItemFactory>();
            InitializeComponent();
        }

        /// <summary>
        /// Call once per keyboard; each call adds another subscription, and each subscription
        /// rebuilds the list on every change.
        /// </summary>
        internal void Initialise(Core.ControlKeyboard keyboard)
        {
            _keyboardCtrl = keyboard;
            _keyboardCtrl.KeySequenceChanged += _keyboardCtrl_KeySequenceChanged;
        }

        /// <summary>
        /// The list is built again on every change, so it follows both new layouts and ordinary
        /// sequence changes.
        /// </summary>
        private void _keyboardCtrl_KeySequenceChanged(object sender, Core.SequenceChangedEventArgs e)
        {
            listView1.Items.Clear();

            // OfType keeps only Core.Key items, so any other kind of row item is left out of the
            // list.
            var keys =
                _keyboardCtrl.Rows.SelectMany(x => x.Items)
                .OfType<Core.Key>();

            foreach (var key in keys)
            {
                if (String.IsNullOrEmpty(key.Sequence))
                {
                    continue;
                }

                var sequenceItems = _sequenceItemFactory.CreateFromDeviceSequence(key.Sequence);

                // Labels are joined with "+" and every "Left " and "Right " is removed, so labels
                // "Left Ctrl" and "C" give "Ctrl+C"; an item without a label shows as "? Unknown
                // key ?".
                var codes =
                    String.Join("+", sequenceItems.Select(si => si.Label ?? "? Unknown key ?").ToArray())
                    .Replace("Left ", String.Empty)
                    .Replace("Right ", String.Empty);

                // The cell order must match the Location, Key and Macro headers; location is
                // row:column, for example 2:5.
                var item =
                    new ListViewItem(
                        new[]
                        {
                            $"{key.Row}:{key.Column}",
                            key.Legend,
                            codes
                        });

                listView1.Items.Add(item);
            }
        }
    }
}
