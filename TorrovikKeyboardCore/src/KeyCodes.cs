/*
 * Groups key codes into nested sets of typed constants for letters, digits, keypad, function,
 * other, modifier and reserved keys. Each set is a readonly struct that wraps one int, has a
 * private constructor and converts implicitly to int. Its named instances can therefore be passed
 * straight to code that works with plain integer codes, as KeyboardDefinitionHelper and
 * DeviceSequenceHelper do. The values follow the USB HID keyboard usage numbering. The separate
 * types only keep codes from different sets apart where they are named.
 */
namespace Torrovik.Keyboard.Core
{
    /// <summary>
    /// This class is just here so the intellisense when you type properly describes each
    /// key code, since many don't correspond with what they are actually called in the HID codes.
    /// </summary>
    public class KeyCodes
    {
        /// <summary>
        /// Every nested struct below repeats this same shape: one read-only int, a private
        /// constructor, an implicit int conversion and a fixed list of named instances.
        /// </summary>
        public readonly struct Alpha
        {
            /// <summary>
            /// Because the constructor is private, the only meaningful Alpha values are the static
            /// fields below; default(Alpha) still exists and carries Value 0, which none of the
            /// fields use.
            /// </summary>
            private Alpha(int value) => Value = value;

            public int Value { get; }

            /// <summary>
            /// Lets an Alpha be used anywhere an int is expected, with no cast; there is no
            /// conversion back from int, so an arbitrary integer cannot become an Alpha.
            /// </summary>
            public static implicit operator int(KeyCodes.Alpha a) => a.Value;

            /// <summary>
            /// The letters are contiguous, so a letter's code is 0x04 plus its zero-based position
            /// in the alphabet: Z is 0x04 + 25 = 0x1D.
            /// </summary>
            public static readonly Alpha A = new Alpha(0x04);
            public static readonly Alpha B = new Alpha(0x05);
            public static readonly Alpha C = new Alpha(0x06);
            public static readonly Alpha D = new Alpha(0x07);
            public static readonly Alpha E = new Alpha(0x08);
            public static readonly Alpha F = new Alpha(0x09);
            public static readonly Alpha G = new Alpha(0x0A);
            public static readonly Alpha H = new Alpha(0x0B);
            public static readonly Alpha I = new Alpha(0x0C);
            public static readonly Alpha J = new Alpha(0x0D);
            public static readonly Alpha K = new Alpha(0x0E);
            public static readonly Alpha L = new Alpha(0x0F);
            public static readonly Alpha M = new Alpha(0x10);
            public static readonly Alpha N = new Alpha(0x11);
            public static readonly Alpha O = new Alpha(0x12);
            public static readonly Alpha P = new Alpha(0x13);
            public static readonly Alpha Q = new Alpha(0x14);
            public static readonly Alpha R = new Alpha(0x15);
            public static readonly Alpha S = new Alpha(0x16);
            public static readonly Alpha T = new Alpha(0x17);
            public static readonly Alpha U = new Alpha(0x18);
            public static readonly Alpha V = new Alpha(0x19);
            public static readonly Alpha W = new Alpha(0x1A);
            public static readonly Alpha X = new Alpha(0x1B);
            public static readonly Alpha Y = new Alpha(0x1C);
            public static readonly Alpha Z = new Alpha(0x1D);
        }

        public readonly struct Number
        {
            private Number(int value) => Value = value;

            public int Value { get; }

            public static implicit operator int(KeyCodes.Number n) => n.Value;

            /// <summary>
            /// Digits 1 to 9 run up from 0x1E, and 0 comes last at 0x27 rather than before 1,
            /// matching the order of the top row of keys.
            /// </summary>
            public static readonly Number _1 = new Number(0x1E);
            public static readonly Number _2 = new Number(0x1F);
            public static readonly Number _3 = new Number(0x20);
            public static readonly Number _4 = new Number(0x21);
            public static readonly Number _5 = new Number(0x22);
            public static readonly Number _6 = new Number(0x23);
            public static readonly Number _7 = new Number(0x24);
            public static readonly Number _8 = new Number(0x25);
            public static readonly Number _9 = new Number(0x26);
            public static readonly Number _0 = new Number(0x27);
        }

        public readonly struct Keypad
        {
            private Keypad(int value) => Value = value;

            public int Value { get; }

            public static implicit operator int(Keypad k) => k.Value;

            /// <summary>
            /// Keypad codes form a block separate from the top-row digits, and here too keypad 0
            /// follows 9 (0x62 after 0x61).
            /// </summary>
            public static readonly Keypad Numlock = new Keypad(0x53);
            public static readonly Keypad Slash = new Keypad(0x54);
            public static readonly Keypad Multiply = new Keypad(0x55);
            public static readonly Keypad Minus = new Keypad(0x56);
            public static readonly Keypad Plus = new Keypad(0x57);
            public static readonly Keypad Enter = new Keypad(0x58);
            public static readonly Keypad _1 = new Keypad(0x59);
            public static readonly Keypad _2 = new Keypad(0x5A);
            public static readonly Keypad _3 = new Keypad(0x5B);
            public static readonly Keypad _4 = new Keypad(0x5C);
            public static readonly Keypad _5 = new Keypad(0x5D);
            public static readonly Keypad _6 = new Keypad(0x5E);
            public static readonly Keypad _7 = new Keypad(0x5F);
            public static readonly Keypad _8 = new Keypad(0x60);
            public static readonly Keypad _9 = new Keypad(0x61);
            public static readonly Keypad _0 = new Keypad(0x62);
            public static readonly Keypad Period = new Keypad(0x63);
        }

        public readonly struct Function
        {
            private Function(int value) => Value = value;

            public int Value { get; }

            public static implicit operator int(Function f) => f.Value;

            /// <summary>
            /// F1 to F12 are contiguous, so Fn is 0x39 + n for these twelve keys: F12 is 0x39 + 12
            /// = 0x45.
            /// </summary>
            public static readonly Function F1 = new Function(0x3A);
            public static readonly Function F2 = new Function(0x3B);
            public static readonly Function F3 = new Function(0x3C);
            public static readonly Function F4 = new Function(0x3D);
            public static readonly Function F5 = new Function(0x3E);
            public static readonly Function F6 = new Function(0x3F);
            public static readonly Function F7 = new Function(0x40);
            public static readonly Function F8 = new Function(0x41);
            public static readonly Function F9 = new Function(0x42);
            public static readonly Function F10 = new Function(0x43);
            public static readonly Function F11 = new Function(0x44);
            public static readonly Function F12 = new Function(0x45);
            /// <summary>
            /// F13 to F24 sit in a second block that does not follow on from F12; here Fn is 0x5B +
            /// n, so F13 is 0x68 and F24 is 0x73.
            /// </summary>
            public static readonly Function F13 = new Function(0x68);
            public static readonly Function F14 = new Function(0x69);
            public static readonly Function F15 = new Function(0x6A);
            public static readonly Function F16 = new Function(0x6B);
            public static readonly Function F17 = new Function(0x6C);
            public static readonly Function F18 = new Function(0x6D);
            public static readonly Function F19 = new Function(0x6E);
            public static readonly Function F20 = new Function(0x6F);
            public static readonly Function F21 = new Function(0x70);
            public static readonly Function F22 = new Function(0x71);
            public static readonly Function F23 = new Function(0x72);
            public static readonly Function F24 = new Function(0x73);
        }

        public readonly struct Other
        {
            private Other(int value) => Value = value;

            public int Value { get; }

            public static implicit operator int(Other o) => o.Value;

            /// <summary>
            /// Escape and Tab are not adjacent codes, and the value between them is not defined in
            /// this set.
            /// </summary>
            public static readonly Other Escape = new Other(0x29);
            public static readonly Other Tab = new Other(0x2B);
        }

        public readonly struct Modifier
        {
            private Modifier(int value) => Value = value;

            public int Value { get; }

            public static implicit operator int(Modifier m) => m.Value;

            /// <summary>
            /// The eight modifiers form one block with the left-hand keys first; each right-hand
            /// key is four above its left partner, for example RAlt 0xE6 = LAlt 0xE2 + 4.
            /// DeviceSequenceHelper treats every code at or above LControl as a modifier and
            /// rewrites LControl together with LAlt as RAlt.
            /// </summary>
            public static readonly Modifier LControl = new Modifier(0xE0);
            public static readonly Modifier LShift = new Modifier(0xE1);
            public static readonly Modifier LAlt = new Modifier(0xE2);
            public static readonly Modifier LGui = new Modifier(0xE3);
            public static readonly Modifier RControl = new Modifier(0xE4);
            public static readonly Modifier RShift = new Modifier(0xE5);
            public static readonly Modifier RAlt = new Modifier(0xE6);
            public static readonly Modifier RGui = new Modifier(0xE7);
        }

        public readonly struct Reserved
        {
            private Reserved(int value) => Value = value;

            public int Value { get; }

            public static implicit operator int(Reserved r) => r.Value;

            /// <summary>
            /// Both values lie above the modifier block, so the at-or-above-LControl test in
            /// DeviceSequenceHelper also classes them as modifiers.
            /// </summary>
            public static readonly Reserved Pause = new Reserved(0xF0);
            public static readonly Reserved Disabled = new Reserved(0xF1);
        }
    }
}
