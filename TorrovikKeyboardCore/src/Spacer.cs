/*
 * Gives a keyboard row an empty gap, 0.2 units wide and one unit high by default, which Layout
 * scales to pixels.
 */
using System.Drawing;

namespace Torrovik.Keyboard.Core
{
    public class Spacer : KeyboardItemBase
    {
        private float _drawingWidth;
        private float _drawingHeight;

        public Spacer()
        {
            Width = 0.2;
            Height = 1;
        }

        public override void Layout(int pixelsPerUnit)
        {
            _drawingWidth = (float)(pixelsPerUnit * Width);
            _drawingHeight = (float)(pixelsPerUnit * Height);
        }

        /// <summary>
        /// Draws nothing and returns the width from the last Layout call, which is 0 before any
        /// call; at 50 pixels per unit it is 10.
        /// </summary>
        public override float Paint(Graphics g, Font font, float x, float y, float margin)
        {
            return _drawingWidth;
        }
    }
}
