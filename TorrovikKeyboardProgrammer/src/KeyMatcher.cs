/*
 * Looks up keys in a fixed list from a sequence of integer codes. The whole sequence is tried
 * first. A single code matches a key's Code, or else a key whose Sequence is that number's text.
 * Several codes match a Sequence joined with ";". If the whole sequence finds nothing, it is split
 * into a left part and a right part. The first split where both parts match returns the left
 * matches, then the right ones. Otherwise the result is empty.
 */
using Torrovik.Keyboard.Core;
using System.Collections.Generic;
using System.Linq;

namespace Torrovik.Keyboard.Programmer
{
    internal class KeyMatcher
    {
        private IList<Key> _keys;

        public KeyMatcher(IList<Key> keys)
        {
            _keys = keys;
        }

        public IList<Key> MatchWithKey(IList<int> sequence)
        {
            if (!sequence.Any())
            {
                return new List<Key>();
            }

            var allMatches = Match(sequence);

            if (allMatches.Any())
            {
                return allMatches;
            }

            // [1,2,3] tries [1]|[2,3], then [1,2]|[3]; a sequence that needs three pieces to match
            // gives an empty result.
            for (var i = 1; i < sequence.Count; i++)
            {
                var leftMatches = Match(sequence.Take(i).ToList());
                var rightMatches = Match(sequence.Skip(i).ToList());

                if (leftMatches.Any() && rightMatches.Any())
                {
                    var matches = new List<Key>();
                    matches.AddRange(leftMatches);
                    matches.AddRange(rightMatches);
                    return matches;
                }
            }

            return new Key[0];
        }

        private IList<Key> Match(IList<int> sequence)
        {
            if (sequence.Count() == 1)
            {
                return SimpleCodeMatch(sequence);
            }

            return SimpleSequenceMatch(sequence);
        }

        private IList<Key> SimpleSequenceMatch(IList<int> sequence)
        {
            // [4,5] is compared as "4;5".
            return _keys.Where(x => x.Sequence == string.Join(";", sequence)).ToList();
        }

        private IList<Key> SimpleCodeMatch(IList<int> sequence)
        {
            // Remembers the last key whose Sequence equals the code's text; it is used only if no
            // key's Code equals the code.
            Key secondaryMatch = null;
            foreach (var key in _keys)
            {
                if (key.Code == sequence.First())
                {
                    return new Key[] { key };
                }
                else if (key.Sequence == sequence.First().ToString())
                {
                    secondaryMatch = key;
                }
            }

            if (secondaryMatch != null)
            {
                return new Key[] { secondaryMatch };
            }

            return new Key[0];
        }
    }
}
