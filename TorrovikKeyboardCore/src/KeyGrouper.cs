/*
 * Merges neighbouring keys on a ControlKeyboard into one larger key, or undoes such merges. Apply
 * picks the action: passing the same key twice dissolves every group anchored on it, while two
 * distinct keys that are both ungrouped are joined. In either case the keyboard is then laid out
 * and repainted. A join grows the top-left key, the anchor, by the other key's size. Each absorbed
 * key is marked with its direction to the anchor and a reference to it, and ResetGrouping later
 * searches for that reference to shrink the anchor back.
 */
namespace Torrovik.Keyboard.Core
{
    public class KeyGrouper
    {
        public static void Apply(ControlKeyboard keyboard, Key a, Key b)
        {
            if (ReferenceEquals(a, b))
            {
                ResetGrouping(keyboard, a);
            }
            else
            {
                // Only a pair whose GroupedWith values are both None is joined; any other pair
                // leaves the keys unchanged apart from the relayout below.
                if (a.GroupedWith == NeighbourPosition.None && b.GroupedWith == NeighbourPosition.None)
                {
                    SimpleGrouping(keyboard, a, b);
                }
            }
            keyboard.PerformLayout();
            keyboard.Refresh();
        }

        private static void SimpleGrouping(ControlKeyboard keyboard, Key a, Key b)
        {
            var neighbour = keyboard.RelativePosition(a, b);
            if (NeighbourPosition.None == neighbour)
            {
                return;
            }
            // Swaps so that a is the top or left key, then recomputes the relation in the new
            // order, because the branches below handle only Diagonally, Right and Below as seen
            // from a.
            if (neighbour == NeighbourPosition.Each
                || neighbour == NeighbourPosition.Left
                || neighbour == NeighbourPosition.Above)
            {
                Swap(ref a, ref b);
                neighbour = keyboard.RelativePosition(a, b);
            }
            if (neighbour == NeighbourPosition.Diagonally)
            {
                // A diagonal merge covers a 2x2 block. The keys beside and below a are absorbed
                // along with b, and each points back to a, so they too must be free keys.
                var location = keyboard.LogicalLocation(a);
                var tr = keyboard.KeyAt(location.Column + 1, location.Row);
                var bl = keyboard.KeyAt(location.Column, location.Row + 1);
                var br = b;
                // A null key at either position also makes this comparison true, so the merge is
                // refused when the 2x2 block is incomplete.
                if (tr?.GroupedWith != NeighbourPosition.None || bl?.GroupedWith != NeighbourPosition.None)
                {
                    return;
                }

                // Two 1x1 keys leave a as a 2x2 key.
                a.Width += b.Width;
                a.Height += b.Height;
                a.Selected = true;
                b.Selected = false;

                tr.GroupedWith = NeighbourPosition.Left;
                bl.GroupedWith = NeighbourPosition.Above;
                br.GroupedWith = NeighbourPosition.Each;

                tr.GroupedWithItem = a;
                bl.GroupedWithItem = a;
                br.GroupedWithItem = a;
            }
            else if (neighbour == NeighbourPosition.Right)
            {
                a.Width += b.Width;
                a.Selected = true;
                b.Selected = false;
                // Both keys were ungrouped, so the OR leaves b marked only Left, meaning its
                // anchor lies to its left.
                b.GroupedWith |= NeighbourPosition.Left;
                b.GroupedWithItem = a;
            }
            else if (neighbour == NeighbourPosition.Below)
            {
                a.Height += b.Height;
                a.Selected = true;
                b.Selected = false;
                b.GroupedWith |= NeighbourPosition.Above;
                b.GroupedWithItem = a;
            }
        }

        /// <summary>
        /// Scans every item in every row for those that point at a; only absorbed keys directly to
        /// the right of a or below it shrink a, and the rest are just unlinked.
        /// </summary>
        private static void ResetGrouping(ControlKeyboard keyboard, Key a)
        {
            foreach (var row in keyboard.Rows)
            {
                foreach (var other in row.Items)
                {
                    if (ReferenceEquals(a, other.GroupedWithItem))
                    {
                        var neighbour = keyboard.RelativePosition(a, other as Key);
                        if (neighbour == NeighbourPosition.Below)
                        {
                            a.Height -= other.Height;
                        }
                        else if (neighbour == NeighbourPosition.Right)
                        {
                            a.Width -= other.Width;
                        }
                        other.GroupedWithItem = null;
                        other.GroupedWith = NeighbourPosition.None;
                    }
                }
            }
        }

        private static void Swap(ref Key a, ref Key b)
        {
            var tmp = a;
            a = b;
            b = tmp;
        }
    }
}
