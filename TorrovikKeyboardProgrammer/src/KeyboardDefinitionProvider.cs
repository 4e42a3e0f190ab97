/*
 * Holds one shared keyboard definition, which Set replaces; Current exposes it for reading.
 */
using Torrovik.Keyboard.Core;

namespace Torrovik.Keyboard.Programmer
{
    public class KeyboardDefinitionProvider
    {
        public KeyboardDefinition Current { get; private set; }

        public void Set(KeyboardDefinition definition)
        {
            Current = definition;
        }
    }
}
