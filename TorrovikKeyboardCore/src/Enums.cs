/*
 * Shared keyboard enums. NeighbourPosition values are distinct bits, and LayoutReader casts a
 * group's third number to one of them. Attributes is a flags set whose LShaped bit the definition
 * reader sets from the style attribute.
 */
using System;

namespace Torrovik.Keyboard.Core
{
    public enum KeySize
    {
        Normal = 0,
        Small = 1
    }

    public enum KeyDirection
    {
        Up = 0,
        Down = 1
    }

    public enum NeighbourPosition
    {
        None    = 0b_0000_0000,
        Left    = 0b_0000_0001,
        Right   = 0b_0000_0010,
        Above   = 0b_0000_0100,
        Below   = 0b_0000_1000,
        Diagonally = 0b_0001_0000,
        Each    = 0b_0010_0000
    }

    [Flags]
    public enum Attributes
    {
        LShaped     = 0b_0000_0001,
    }

    public enum CustomKeys
    {
        Return = 0x0E,
        // 256 * 3 + 0
        D00 = 0x0400,

        // 0x400 + 1
        Prev = 0x0401
    }
}
