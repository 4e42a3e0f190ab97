/*
 * Pairs a Windows Forms key value with the text label shown for it.
 */
using System.Windows.Forms;

namespace Torrovik.Keyboard.Core
{
    public class KeyMapping
    {
        public Keys Key { get; set; }
        public string Label { get; set; }
    }
}
