/*
 * A combo box that lists a fixed palette of named plastic colors and draws each entry itself as a
 * color swatch followed by its name. The constructor turns on fixed-height owner drawing and fills
 * Items with PlasticColor objects. OnDrawItem casts every item back to PlasticColor, so anything
 * added to Items elsewhere must also be a PlasticColor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Torrovik.Keyboard.Programmer
{
    public class ColorPicker : ComboBox
    {
        public class PlasticColor
        {
            public PlasticColor(string name, Color color)
            {
                Name = name;
                Color = color;
            }

            public string Name { get; set; }

            public Color Color { get; set; }

            /// <summary>
            /// ComboBox uses ToString for an item's text when no display member is set, so the name
            /// is what it shows.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        public ColorPicker()
        {
            // Without owner drawing, OnDrawItem is never called and items appear as plain text
            // with no swatch.
            DrawMode = DrawMode.OwnerDrawFixed;

            Items.Add(new PlasticColor("White on Black", Color.FromArgb(50, 50, 50)));
            Items.Add(new PlasticColor("Light Bloomberg Green", Color.FromArgb(0, 200, 138)));
            Items.Add(new PlasticColor("Leaf Green", Color.FromArgb(153, 255, 102)));
            Items.Add(new PlasticColor("Mint Green", Color.FromArgb(229, 255, 229)));
            Items.Add(new PlasticColor("Pastel Green", Color.FromArgb(158, 255, 109)));
            Items.Add(new PlasticColor("Bloomberg Yellow", Color.FromArgb(255, 242, 0)));
            Items.Add(new PlasticColor("Primrose", Color.FromArgb(255, 235, 117)));
            Items.Add(new PlasticColor("Orange", Color.FromArgb(255, 125, 15)));
            Items.Add(new PlasticColor("Tomato Red", Color.FromArgb(255, 87, 39)));
            Items.Add(new PlasticColor("Lilac", Color.FromArgb(255, 230, 230)));
            Items.Add(new PlasticColor("Sky Blue", Color.FromArgb(85, 220, 249)));
            Items.Add(new PlasticColor("Power Blue", Color.FromArgb(220, 243, 255)));
            Items.Add(new PlasticColor("Blue", Color.FromArgb(59, 148, 208)));
            Items.Add(new PlasticColor("Ivory", Color.FromArgb(255, 237, 183)));
            Items.Add(new PlasticColor("Dove Grey", Color.FromArgb(221, 221, 221)));
            Items.Add(new PlasticColor("Smoke White", Color.FromArgb(242, 242, 242)));
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to paint, and Items[-1] would throw.
            if (e.Index < 0)
            {
                return;
            }

            var graphics = e.Graphics;
            var bounds = e.Bounds;
            var plasticColor = (PlasticColor)Items[e.Index];

            using (var backBrush = new SolidBrush(e.BackColor))
            using (var colorBrush = new SolidBrush(plasticColor.Color))
            using (var textBrush = new SolidBrush(e.ForeColor))
            {
                graphics.FillRectangle(backBrush, bounds);

                // The swatch is 30 px wide, inset 3 px left and 2 px top; in a 16 px row it is 11
                // px tall, spanning Y+2 to Y+13.
                graphics.FillRectangle(colorBrush, bounds.X + 3, bounds.Y + 2, 30, bounds.Height - 5);

                // Text starts at X+35, 2 px past the swatch's right edge at X+33.
                graphics.DrawString(plasticColor.Name, Font, textBrush, bounds.X + 35, bounds.Top + 2);
            }

            // The base call raises the DrawItem event for any subscribers after the custom
            // painting.
            base.OnDrawItem(e);
        }
    }
}
