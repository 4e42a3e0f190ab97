using System.Drawing;

namespace Torrovik.Keyboard.Core
{
    public static class Constants
    {
        public static readonly Brush KeyBrush = new SolidBrush(Color.FromArgb(50, 50, 50));

        public static readonly Brush DisabledKeyBrush = new SolidBrush(Color.FromArgb(200, 200, 200));

        public static readonly Pen DisabledKeyPen = new Pen(Color.FromArgb(130, 130, 130));
    }
}
