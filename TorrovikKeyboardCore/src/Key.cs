using System.Drawing;
using System.Drawing.Drawing2D;

namespace Torrovik.Keyboard.Core
{
    public class Key : KeyboardItemBase
    {
        private float _drawingWidth;
        private float _drawingHeight;
        private float _notch;

        public Key(string legend)
        {
            Legend = legend;
        }

        public string Legend { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }

        public byte Code { get; set; }

        public bool IsProgrammable { get; set; }

        public Attributes Attributes { get; set; }

        /// <summary>
        /// The device sequence of the key's macro, codes joined by ";"; empty for no macro.
        /// </summary>
        public string Sequence { get; set; }

        public Color? Color { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// How often the test mode saw the key.
        /// </summary>
        public int Hit { get; set; }

        public override void Layout(int pixelsPerUnit)
        {
            _drawingWidth = (float)(pixelsPerUnit * Width);
            _drawingHeight = (float)(pixelsPerUnit * Height);
            // The lower part of an L-shaped key is a quarter unit narrower, on its left.
            _notch = pixelsPerUnit * 0.25f;
        }

        /// <summary>
        /// A key grouped into another is covered by its anchor and draws nothing; it takes no room
        /// when its anchor is to its left, whose width already holds it.
        /// </summary>
        public override float Paint(Graphics g, Font font, float x, float y, float margin)
        {
            if (GroupedWith != NeighbourPosition.None)
            {
                return GroupedWith == NeighbourPosition.Left ? 0 : _drawingWidth;
            }

            var bounds = new RectangleF(x + margin, y + margin, _drawingWidth - 2 * margin, _drawingHeight - 2 * margin);
            var brush = Color.HasValue ? new SolidBrush(Color.Value) : Constants.KeyBrush;
            var textBrush = Color.HasValue && Color.Value.GetBrightness() > 0.5 ? Brushes.Black : Brushes.White;

            using (var path = Outline(bounds))
            {
                g.FillPath(brush, path);
                if (Selected)
                {
                    using (var pen = new Pen(System.Drawing.Color.OrangeRed, 3))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }

            g.DrawString(Legend, font, textBrush, bounds.X + 3, bounds.Y + 3);

            if (Hit > 0)
            {
                var text = Hit.ToString();
                var size = g.MeasureString(text, font);
                g.DrawString(text, font, Brushes.Yellow, bounds.Right - size.Width - 2, bounds.Bottom - size.Height - 2);
            }

            return _drawingWidth;
        }

        private GraphicsPath Outline(RectangleF bounds)
        {
            var path = new GraphicsPath();
            if (Attributes.HasFlag(Attributes.LShaped))
            {
                // Full width for the top unit, narrower below it.
                var middle = bounds.Top + bounds.Height / 2;
                path.AddPolygon(new[]
                {
                    new PointF(bounds.Left, bounds.Top),
                    new PointF(bounds.Right, bounds.Top),
                    new PointF(bounds.Right, bounds.Bottom),
                    new PointF(bounds.Left + _notch, bounds.Bottom),
                    new PointF(bounds.Left + _notch, middle),
                    new PointF(bounds.Left, middle),
                });
            }
            else
            {
                path.AddRectangle(bounds);
            }
            return path;
        }
    }
}
