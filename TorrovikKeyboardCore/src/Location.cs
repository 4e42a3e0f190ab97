/*
 * Holds a column and row position on the keyboard grid.
 */
namespace Torrovik.Keyboard.Core
{
    public class Location
    {
        public int Column { get; set; }

        public int Row { get; set; }
    }
}
