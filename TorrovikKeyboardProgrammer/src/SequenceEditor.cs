/*
 * Implements a focusable control that shows a key sequence as wrapping rows of labelled boxes,
 * edited by typing and backspace and read or written as a device string. Each new item is placed
 * after the previous one, then the caret moves behind the last item and only the changed area is
 * repainted. Plain keys are added on KeyDown with their modifier flags, while a modifier pressed
 * alone is added on KeyUp, mapped to its left or right key. A timer blinks the caret at the system
 * rate while focused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Sequence;
using Torrovik.Keyboard.Programmer.InternationalLayouts;
using Microsoft.Extensions.DependencyInjection;

namespace Torrovik.Keyboard.Programmer
{
	public class SequenceEditor : Control
	{
		const int ButtonHeight = 25;

		/// <summary>
		/// Item order is both the display order and the order written to the device string.
		/// </summary>
		private List<SequenceItem> _items = new List<SequenceItem>();
		Rectangle _cursor;
		/// <summary>
		/// True while the caret is drawn; flipped on each timer tick.
		/// </summary>
		bool _blink;
		/// <summary>
		/// Lets KeyUp tell a lone modifier press from one used in a combination.
		/// </summary>
		Keys _previousKeyDown;

		private readonly SequenceItemFactory _sequenceItemFactory;
		private readonly Keys[] _modifierKeys = new[] {Keys.Shift, Keys.ShiftKey, Keys.LShiftKey, Keys.RShiftKey, Keys.Control, Keys.ControlKey, Keys.LControlKey, Keys.RControlKey, Keys.Alt, Keys.Menu, Keys.LMenu, Keys.RMenu};
		private Timer timer1;
		private System.ComponentModel.IContainer components;

		[DllImport("user32.dll")]
		public static extern uint GetCaretBlinkTime();

		[DllImport("user32.dll")]
		public static extern short GetAsyncKeyState(Keys vkey);

		[System.ComponentModel.Category("Behavior")]
		public event EventHandler<EventArgs> Changed;

		public SequenceEditor()
		{
			_sequenceItemFactory = Program.ServiceProvider.GetRequiredService<SequenceItemFactory>();
			InitializeComponent();
			// The blink rate follows the system caret setting. INFINITE (0xFFFFFFFF) means no
			// blinking: the caret stays drawn and the timer all but never ticks.
			var blinkTime = GetCaretBlinkTime();
			// With a finite blink time _blink starts false, so the caret first appears after one
			// tick.
			_blink = blinkTime == uint.MaxValue;
			timer1.Interval = _blink ? int.MaxValue : (int)blinkTime;
		}

		public string Sequence
		{
			get => _items.Select(x => x.CodeSequence).ToArray().ToDeviceSequence();
			set
			{
				// Setting rebuilds every item and position but does not raise Changed, and items
				// with a null label are kept here, unlike in AddSequenceItem.
				_items.Clear();
				foreach (var sequence in _sequenceItemFactory.CreateFromDeviceSequence(value))
				{
					SetPositionForItem(_items.LastOrDefault(), sequence);
					_items.Add(sequence);
				}

				SetCursorPosition();
				Invalidate();
			}
		}

		public void Add(string keyLabel)
		{
			// Unknown names, and names that parse to Keys.None, add nothing.
			var keyCode = Enum.TryParse(keyLabel, out Keys label) ? label : default;
			if (keyCode != default)
			{
				Add(keyCode);
			}
		}

		public void Add(Keys keyCode)
		{
			var newItem = _sequenceItemFactory.CreateFromKeyPress(keyCode);
			AddSequenceItem(newItem);
		}

		public void AddPause(int pauseTimeInMs)
		{
			var newItem = _sequenceItemFactory.CreateForPause(pauseTimeInMs);
			AddSequenceItem(newItem);
		}

		private void AddSequenceItem(SequenceItem item)
		{
			// An item without a label is positioned but not stored; Changed is raised either way.
			SetPositionForItem(_items.LastOrDefault(), item);
			if (!string.IsNullOrEmpty(item.Label))
			{
				_items.Add(item);
			}

			SetCursorPosition();
			Invalidate(item.Position);
			Changed?.Invoke(this, new EventArgs());
		}

		private void SetPositionForItem(SequenceItem previous, SequenceItem current)
		{
			int left = 2;
			int top = 2;
			if (previous != null)
			{
				left = previous.Position.X + previous.Position.Width + 2;
				top = previous.Position.Y;
			}

			// measure the string
			SizeF sz;
			using (var graphics = CreateGraphics())
			{
				sz = graphics.MeasureString(current.Label, this.Font);
			}
			// Boxes are at least ButtonHeight wide, so one-character labels stay square.
			var widths = Math.Max(sz.Width + 4, ButtonHeight);

			// work out the position in our list
			if (left + widths >= (this.Width - 2))
			{
				left = 2;
				top += ButtonHeight + 2;
			}

			current.Position = new Rectangle(left, top, (int)widths, ButtonHeight);
		}

		private void SetCursorPosition()
		{
			if (_items.Any())
			{
				var item = _items.Last();
				_cursor = new Rectangle(item.Position.X + item.Position.Width + 2, item.Position.Y, 1, ButtonHeight);
			}
			else
			{
				_cursor = new Rectangle(2, 2, 1, ButtonHeight);
			}
		}

		private void Editor_Layout(object sender, LayoutEventArgs e)
		{
			// The width may have changed, so every box is re-flowed from the start and the control
			// is repainted at once.
			SequenceItem prev = null;
			foreach (var item in _items)
			{
				SetPositionForItem(prev, item);
				prev = item;
			}

			SetCursorPosition();
			Refresh();
		}

		private void Editor_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, 1, 1, this.Width - 2, this.Height - 2);

			foreach (var item in _items)
			{
				// Only boxes inside the invalidated area are redrawn, so a caret tick repaints
				// just the caret.
				if (e.ClipRectangle.IntersectsWith(item.Position))
				{
					var keyBrush = Constants.KeyBrush;
					var textBrush = Brushes.White;
					// A lone disabled code is drawn in the disabled colours.
					if (item.CodeSequence.Length == 1 && item.CodeSequence[0] == KeyCodes.Reserved.Disabled)
					{
						keyBrush = Constants.DisabledKeyBrush;
						textBrush = Constants.DisabledKeyPen.Brush;
					}

					e.Graphics.FillRectangle(keyBrush, item.Position);
					e.Graphics.DrawString(item.Label, this.Font, textBrush, item.Position.X, item.Position.Y);
				}
			}

			if (_blink && this.Focused)
			{
				e.Graphics.DrawLine(Pens.Black, _cursor.X, _cursor.Y, _cursor.X, _cursor.Y + _cursor.Height);
			}

			// The border colour shows whether the control has focus.
			e.Graphics.DrawRectangle(this.Focused ? SystemPens.ActiveCaption : SystemPens.ControlDarkDark, 0, 0, this.Width - 1, this.Height - 1);
		}

		private void Editor_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		private void Editor_Leave(object sender, System.EventArgs e)
		{
			this.timer1.Stop();
			// Repaint so the caret and border follow the focus change.
			Invalidate();
		}

		private void Editor_Enter(object sender, System.EventArgs e)
		{
			this.timer1.Start();
			Invalidate();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			_blink = !_blink;
			// Only the caret rectangle is repainted each tick.
			Invalidate(_cursor);
		}
		
		private void Editor_KeyDown(object sender, KeyEventArgs e)
		{
			_previousKeyDown = e.KeyCode;
			// Modifiers wait for KeyUp: for Ctrl+C, KeyDown of C adds C with the Control flag and
			// becomes _previousKeyDown, so releasing Ctrl adds nothing; releasing Ctrl with no key
			// between adds Ctrl alone.
			if (_modifierKeys.Contains(e.KeyCode))
			{
				e.Handled = true;
				return;
			}

			if (e.KeyCode == Keys.Back)
			{
				// backspace
				if (_items.Count > 0)
				{
					var lastItem = _items.Last();
					_items.Remove(_items.Last());
					SetCursorPosition();
					// The extra 5 pixels also clear the caret, which sat 2 px past the removed
					// box.
					Invalidate(new Rectangle(lastItem.Position.X, lastItem.Position.Y, lastItem.Position.Width + 5, lastItem.Position.Height));
					Changed?.Invoke(this, new EventArgs());
				}

				return;
			}

			// KeyData carries the modifier flags, so a combination is added as one item.
			Add(e.KeyData);
			e.Handled = true;
		}

		private void SequenceEditor_KeyUp(object sender, KeyEventArgs e)
		{
			if (_modifierKeys.Contains(e.KeyCode) && e.KeyCode == _previousKeyDown)
			{
				Add(MapModifierKeys(e.KeyData));
				e.Handled = true;
			}
		}
		
		private static Keys MapModifierKeys(Keys key)
		{
			// Map generic modifier to the actual key to differentiate between left and right modifiers
			if (key == Keys.ShiftKey)
			{
				// A nonzero GetAsyncKeyState result counts as that key being down; left is tried
				// before right, and if neither reports, the generic key is returned unchanged.
				if ((GetAsyncKeyState(Keys.LShiftKey) != 0)) return Keys.LShiftKey;
				if ((GetAsyncKeyState(Keys.RShiftKey) != 0)) return Keys.RShiftKey;
			}

			if (key == Keys.ControlKey)
			{
				if ((GetAsyncKeyState(Keys.LControlKey) != 0))
				{
					// It seems that the AltGr key actually sends Control followed by Alt, so detect this.
					if ((GetAsyncKeyState(Keys.RMenu) != 0))
					{
						return Keys.RMenu;
					}
					return Keys.LControlKey;
				}

				if ((GetAsyncKeyState(Keys.RControlKey) != 0)) return Keys.RControlKey;
			}

			// Unlike the Shift and Control checks, Alt is matched on the key-code bits only,
			// ignoring modifier flags in the value.
			if ((key & Keys.KeyCode) == Keys.Menu)
			{
				if ((GetAsyncKeyState(Keys.LMenu) != 0)) return Keys.LMenu;
				if ((GetAsyncKeyState(Keys.RMenu) != 0)) return Keys.RMenu;
			}

			return key;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// components owns timer1, so disposing it also frees the timer.
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Editor
			// 
			this.Click += new System.EventHandler(this.Editor_Click);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Editor_Paint);
			this.Enter += new System.EventHandler(this.Editor_Enter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Editor_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SequenceEditor_KeyUp);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.Editor_Layout);
			this.Leave += new System.EventHandler(this.Editor_Leave);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
