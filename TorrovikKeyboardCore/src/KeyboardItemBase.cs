using System.Drawing;

namespace Torrovik.Keyboard.Core
{
    /// <summary>
    /// An item of a keyboard row, sized in units of a standard key.
    /// </summary>
    public abstract class KeyboardItemBase
    {
        public double Width { get; set; } = 1;

        public double Height { get; set; } = 1;

        /// <summary>
        /// Where the anchor that covers this item lies; None for an item of its own.
        /// </summary>
        public NeighbourPosition GroupedWith { get; set; }

        public KeyboardItemBase GroupedWithItem { get; set; }

        public abstract void Layout(int pixelsPerUnit);

        /// <summary>
        /// Draws the item at x, y and returns how far the row moves on.
        /// </summary>
        public abstract float Paint(Graphics g, Font font, float x, float y, float margin);
    }
}
