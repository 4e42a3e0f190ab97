using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torrovik.Keyboard.Core.Reader;
using Torrovik.Keyboard.Core.Writer;

namespace Torrovik.Keyboard.Core
{
    /// <summary>
    /// Shows a keyboard definition's rows, 50 pixels to a unit, and lets the user pick its
    /// programmable keys.
    /// </summary>
    public class ControlKeyboard : Control
    {
        private const int PixelsPerUnit = 50;
        private const float KeyMargin = 2;

        private Dictionary<Key, RectangleF> _bounds = new Dictionary<Key, RectangleF>();

        public ControlKeyboard()
        {
            DoubleBuffered = true;
        }

        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        public event EventHandler<SequenceChangedEventArgs> KeySequenceChanged;

        public IList<KeyboardRow> Rows { get; private set; } = new List<KeyboardRow>();

        public void SetDefinition(KeyboardDefinition definition)
        {
            Rows = definition.Rows;
            PerformLayout();
            Size = new Size((int)_bounds.Values.Select(b => b.Right).DefaultIfEmpty(0).Max() + 1, Rows.Count * PixelsPerUnit + 1);
            Refresh();
            KeySequenceChanged?.Invoke(this, new SequenceChangedEventArgs { NewLayout = true });
        }

        public void LoadLayout(Stream stream)
        {
            new LayoutReader().Read(stream, AllKeys().ToList());
            PerformLayout();
            Refresh();
            KeySequenceChanged?.Invoke(this, new SequenceChangedEventArgs { NewLayout = true });
        }

        public void SaveLayout(Stream stream)
        {
            new LayoutWriter().Write(stream, AllKeys().ToList());
        }

        public void SetSequence(Key key, string sequence)
        {
            key.Sequence = sequence;
            Invalidate();
            KeySequenceChanged?.Invoke(this, new SequenceChangedEventArgs { NewLayout = false });
        }

        public IList<Key> AllKeys()
        {
            return Rows.SelectMany(r => r.Items).OfType<Key>().ToList();
        }

        public Key KeyAt(int column, int row)
        {
            return AllKeys().FirstOrDefault(k => k.Column == column && k.Row == row);
        }

        public Location LogicalLocation(Key key)
        {
            return new Location { Column = key.Column, Row = key.Row };
        }

        /// <summary>
        /// Where b lies from a on the grid of columns and rows.
        /// </summary>
        public NeighbourPosition RelativePosition(Key a, Key b)
        {
            var columns = b.Column - a.Column;
            var rows = b.Row - a.Row;

            if (rows == 0 && columns == -1) return NeighbourPosition.Left;
            if (rows == 0 && columns == 1) return NeighbourPosition.Right;
            if (rows == -1 && columns == 0) return NeighbourPosition.Above;
            if (rows == 1 && columns == 0) return NeighbourPosition.Below;
            if (rows == 1 && columns == 1) return NeighbourPosition.Diagonally;
            if (rows == -1 && columns == -1) return NeighbourPosition.Each;
            return NeighbourPosition.None;
        }

        public void ClearSelection()
        {
            foreach (var key in AllKeys())
            {
                key.Selected = false;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            foreach (var item in Rows.SelectMany(r => r.Items))
            {
                item.Layout(PixelsPerUnit);
            }
            // Painting once off screen places every key for the clicks.
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
            {
                PaintRows(g);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintRows(e.Graphics);
        }

        private void PaintRows(Graphics g)
        {
            _bounds.Clear();
            for (int i = 0; i < Rows.Count; i++)
            {
                float x = (float)(Rows[i].Margin * PixelsPerUnit);
                float y = i * PixelsPerUnit;
                foreach (var item in Rows[i].Items)
                {
                    if (item is Key key && key.GroupedWith == NeighbourPosition.None)
                    {
                        _bounds[key] = new RectangleF(x, y, (float)(key.Width * PixelsPerUnit), (float)(key.Height * PixelsPerUnit));
                    }
                    x += item.Paint(g, Font, x, y, KeyMargin);
                }
            }
        }

        /// <summary>
        /// A click on a programmable key selects it and raises KeyPressed with the key selected
        /// before.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            var current = _bounds.Where(b => b.Value.Contains(e.Location)).Select(b => b.Key).FirstOrDefault();
            if (current == null || !current.IsProgrammable)
            {
                return;
            }

            var original = AllKeys().FirstOrDefault(k => k.Selected);
            ClearSelection();
            current.Selected = true;
            Refresh();
            KeyPressed?.Invoke(this, new KeyPressedEventArgs(original, current, (ModifierKeys & Keys.Shift) == Keys.Shift));
        }
    }
}
