/*
 * Logs the keys typed while the text box has focus and counts which on-screen keys they match. A
 * keyboard hook is started when the text box is entered and stopped on leave or Deactivate. Each
 * key down appends that key's device codes to _sequence and raises _endOfSequenceCount, and each
 * key up lowers it. When the count reaches zero, the gathered sequence is matched against all
 * keys, their Hit counts rise and the keyboard is redrawn. Initialise must run before Activate or
 * any key release, because both use _keyboard.
 */
using Torrovik.Keyboard.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Torrovik.Keyboard.Programmer
{
    public partial class ControlTest : UserControl
    {
        private Core.ControlKeyboard _keyboard;
        private Core.KeyboardHook _hook;
        /// <summary>
        /// Counts key downs that added codes minus key ups; zero marks the end of a chord.
        /// </summary>
        private int _endOfSequenceCount;
        private List<int> _sequence;
        private bool _ctrlDown;
        /// <summary>
        /// Set after a NumLock release so that NumLock events are ignored until the next NumLock
        /// key up.
        /// </summary>
        private bool _resettingNumlock;
        private readonly InternationalLayouts.SequenceItemFactory _sequenceItemFactory;

        public ControlTest()
        {
            _sequenceItemFactory = Program.ServiceProvider.GetRequiredService<InternationalLayouts.SequenceItemFactory>();

            InitializeComponent();
            _hook = new Core.KeyboardHook();
            _hook.KeyPressed += Hook_KeyPressed;
            _sequence = new List<int>();
        }

        private void Hook_KeyPressed(object sender, Core.HookedEventArgs e)
        {
            if (_resettingNumlock && e.Code == (int)Keys.NumLock)
            {
                if (e.Direction == KeyDirection.Up)
                {
                    _resettingNumlock = false;
                }
                return;
            }

            var pressedKey = (Keys)e.Code;

            // While left Ctrl is held, Pause is handled as NumLock for logging and for building
            // codes.
            if (_ctrlDown && pressedKey == Keys.Pause)
            {
                pressedKey = Keys.NumLock;
            }

            if (e.Direction == KeyDirection.Down)
            {
                // Only the left Ctrl sets this flag; right Ctrl never does.
                if (e.Code == (int)Keys.LControlKey) _ctrlDown = true;

                textBoxLog.AppendText($"▼{pressedKey} ");

                var codeSequence = _sequenceItemFactory.CreateFromKeyPress(pressedKey).CodeSequence;

                // A repeated key down would append the same codes again, so the tail of _sequence
                // is compared first. For example, [4,5] followed by [5] adds nothing. The tail is
                // checked whenever _sequence is at least as long as the new codes.
                var comparison = (_sequence.Count < codeSequence.Length) ? new int[] { } : _sequence.Skip(_sequence.Count - codeSequence.Length);

                var equal = codeSequence.SequenceEqual(comparison);

                if (!equal)
                {
                    _endOfSequenceCount++;
                    _sequence.AddRange(codeSequence);
                }
            }
            else   // direction = up
            {
                textBoxLog.AppendText($"▲{pressedKey} ");
                _endOfSequenceCount--;

                // Matching uses the whole chord, and the sequence and the Ctrl flag are reset only
                // after it.
                if (_endOfSequenceCount == 0)
                {
                    // Exactly LControl followed by RAlt is reduced to RAlt alone before matching.
                    if (_sequence.Count == 2 && _sequence[0] == KeyCodes.Modifier.LControl && _sequence[1] == KeyCodes.Modifier.RAlt)
                    {
                        _sequence.RemoveAt(0);
                    }
                    textBoxLog.AppendText(Environment.NewLine);

                    // A new matcher is built from all keys each time, so it sees the keys as they
                    // are now.
                    var matcher = new KeyMatcher(_keyboard.AllKeys());
                    foreach (var key in matcher.MatchWithKey(_sequence))
                    {
                        key.Hit++;
                    }
                    _keyboard.Refresh();

                    _sequence.Clear();

                    _ctrlDown = false;
                }

                // Ups can outnumber counted downs, so the count is clamped at zero. For example, a
                // key held before the hook started gives an up with no down, which takes the count
                // to -1, and it is reset to 0.
                if (_endOfSequenceCount < 0)
                {
                    _endOfSequenceCount = 0;
                }

                // the numlock thing.

                if (e.Code == (int)Keys.NumLock)
                {
                    _resettingNumlock = true;
                    // After 10 ms, NumLock is turned back on from a continuation off the UI
                    // thread. The _resettingNumlock flag set just before makes the hook skip
                    // NumLock events until a NumLock key up.
                    Task.Delay(10)
                        .ContinueWith(_ => NumlockToggler.Set(true));
                }
            }
        }

        internal void Initialise(Core.ControlKeyboard keyboard)
        {
            _keyboard = keyboard;
        }

        internal void Activate()
        {
            // NumLock is turned on and the selection cleared before testing; focusing the text box
            // raises Enter, which starts the hook.
            NumlockToggler.Set(true);
            _keyboard.ClearSelection();
            _keyboard.Refresh();
            textBoxLog.Focus();
        }

        internal void Deactivate()
        {
            _hook.Stop();
        }

        private void textBoxLog_Enter(object sender, EventArgs e)
        {
            _hook.Start();
        }

        private void textBoxLog_Leave(object sender, EventArgs e)
        {
            // Every Hit is zeroed and the log cleared, so each visit to the text box starts from
            // nothing.
            _hook.Stop();

            foreach (var key in _keyboard.AllKeys())
            {
                key.Hit = 0;
            }
            _keyboard.Refresh();

            textBoxLog.Clear();
        }
    }
}
