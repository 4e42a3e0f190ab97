using Torrovik.Keyboard.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrovik.Keyboard.Core.Sequence
{
    public static class DeviceSequenceHelper
    {
        /// <summary>
        /// Any code at or above LControl counts as a modifier here, and that includes
        /// Reserved.Pause.
        /// </summary>
        private static readonly int ModifierKeyStartCode = KeyCodes.Modifier.LControl;

        /// <summary>Converts a logical key sequence into a device sequence.</summary>
        /// <param name="applicationSequence">The logical key sequence.</param>
        /// <returns>A command sequence string equivalent to the application representation.</returns>
        public static string ToDeviceSequence(this int[][] applicationSequence)
        {
            // Codes are joined with semicolons, so [[LControl, A]] becomes "224;4".
            return String.Join(";", BuildDeviceSequence(applicationSequence));
        }

        /// <summary>Converts a device key sequence into a logical sequence.</summary>
        /// <param name="deviceSequence">The device sequence.</param>
        /// <returns>An array representation of the key sequence.</returns>
        public static int[][] ToApplicationSequence(this int[] deviceSequence)
        {
            return BuildApplicationSequence(deviceSequence).ToArray();
        }

        /// <summary>Builds the device sequence as a set of integers.</summary>
        /// <param name="applicationSequence">The application key sequence.</param>
        /// <returns>An array of bytes representing the device sequence.</returns>
        private static IEnumerable<int> BuildDeviceSequence(int[][] applicationSequence)
        {
            // A sequence of keys 1,2,3,4, where all are modifiers
            // ('shift', 'ctrl' etc.) requires double entry.
            // This process is repeated since the protocol
            // for modifiers requires a complete code for the first
            // key and an empty space for the following. Furthermore,
            // the "right alt" has to be adapted.
            foreach (int[] sequenceItem in applicationSequence)
            {
                int[] itemToProcess = sequenceItem;

                // All keys in this entry are modifier keys.
                if (sequenceItem.All(c => c >= ModifierKeyStartCode))
                {
                    itemToProcess = DuplicateModifiersForDeviceSequence(sequenceItem).ToArray();
                }

                // The Pro Micro has some weird handling of the combination LCtrl+LAlt
                // such that it is interpreted as a 'Right Alt'. Thus, we have to invert
                // the order of this combination.
                else if (sequenceItem.Contains(KeyCodes.Modifier.LControl)
                        && sequenceItem.Contains(KeyCodes.Modifier.LAlt))
                {
                    // For example, [LControl, LAlt, A] becomes 230;4.
                    itemToProcess = ConvertToCorrectDeviceSequenceForRightAlt(sequenceItem);
                }

                foreach (int k in itemToProcess)
                {
                    yield return k;
                }
            }
        }

        /// <summary>Duplicates any modifiers in the sequence.</summary>
        /// <param name="keySequence">The key sequence.</param>
        /// <returns>Key codes for device sequence.</returns>
        private static IEnumerable<int> DuplicateModifiersForDeviceSequence(int[] keySequence)
        {
            foreach (int sequenceItem in keySequence)
            {
                // Each modifier is emitted twice in a row, so [LShift] becomes 225;225.
                yield return sequenceItem;
                yield return sequenceItem;
            }
        }

        /// <summary>Converts the given sequence for right alt.</summary>
        /// <param name="keySequence">The key sequence of the application.</param>
        /// <returns>Key codes for device sequence.</returns>
        private static int[] ConvertToCorrectDeviceSequenceForRightAlt(int[] keySequence)
        {
            // RAlt stands in for the LControl+LAlt pair. Except also removes repeated codes from
            // the remaining keys.
            List<int> keys = new List<int>();

            // The right alt has to be the first entry.
            keys.Add(KeyCodes.Modifier.RAlt);

            // All other keys have to succeed.
            keys.AddRange(keySequence.Except(new int[] { KeyCodes.Modifier.LControl, KeyCodes.Modifier.LAlt, }));

            return keys.ToArray();
        }

        /// <summary>Builds the application sequence from the device sequence.</summary>
        /// <param name="deviceSequence">The device sequence.</param>
        /// <returns>List of int arrays for the application sequence.</returns>
        private static IEnumerable<int[]> BuildApplicationSequence(int[] deviceSequence)
        {
            // Collect all active modifiers to repeat
            // them for the application sequence.
            // The gathered modifiers will then be used
            // for the next key in the device sequence.
            List<int> activeModifiers = new List<int>(3);

            // Iterate over the sequence. If duplicate
            // entries are found, convert them to a single
            // use.
            // If modifiers are found, gather them to be used
            // in the next step.
            foreach (int deviceKeyCode in deviceSequence)
            {
                // Modifier key
                if (deviceKeyCode >= ModifierKeyStartCode)
                {
                    // A modifier seen twice ends the group: it is emitted alone and any other
                    // pending modifiers are dropped. So 225;225;224;224 reads back as [225] then
                    // [224], not as one combination.
                    if (activeModifiers.Contains(deviceKeyCode))
                    {
                        // A set of modifiers may only occur once. If the key is
                        // already there, return it as is.
                        yield return new int[] { deviceKeyCode };
                        activeModifiers.Clear();
                    }
                    else
                    {
                        // Modifiers still pending when the input ends produce no combination.
                        activeModifiers.Add(deviceKeyCode);
                    }
                }
                else if (activeModifiers.Count > 0)
                {
                    // Pending modifiers go first and the key last, so 230;4 reads back as [224,
                    // 226, 4] because RAlt is expanded again.
                    var activeModifierKeys = ConvertActiveModifiersForRightAlt(activeModifiers);
                    int ii = 0;
                    int[] keySequence = new int[1 + activeModifierKeys.Length];
                    foreach (int activeModifier in activeModifierKeys)
                    {
                        keySequence[ii] = activeModifier;
                        ii++;
                    }
                    keySequence[ii] = deviceKeyCode;
                    yield return keySequence;
                    activeModifiers.Clear();
                }
                else if (deviceKeyCode != 0)
                {
                    // A zero is skipped only when no modifiers are pending; after modifiers it is
                    // kept as the combination's last code.
                    yield return new int[] { deviceKeyCode };
                }
            }
        }


        /// <summary>Converts the given active modifiers list. Replacing the Right Alt with correct sequence.</summary>
        /// <param name="activeModifiers">The currently active modifiers.</param>
        /// <returns>Array of key codes.</returns>
        private static int[] ConvertActiveModifiersForRightAlt(List<int> activeModifiers)
        {
            // Reverses the device-side swap: RAlt becomes LControl and LAlt at the front, followed
            // by the other pending modifiers.
            if (activeModifiers.Contains(KeyCodes.Modifier.RAlt))
            {
                List<int> keyCodes = new List<int>()
                {
                    KeyCodes.Modifier.LControl,
                    KeyCodes.Modifier.LAlt,
                };
                keyCodes.AddRange(activeModifiers.Except(new int[] { KeyCodes.Modifier.RAlt, }));
                return keyCodes.ToArray();
            }
            return activeModifiers.ToArray();
        }
    }
}
