/*
 * A term given as an identifier plus display text, with static helpers. The helpers wrap a term in
 * an array, take the first term, and compare single terms or whole arrays. Comparison ignores case
 * under the invariant culture.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class TranscodedTerm
    {
        public string Identifier { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Wraps one new term in a one-element array, for fields such as SavePersonDto.Races.
        /// </summary>
        public static TranscodedTerm[] TranscodedTerms(string identifier, string text)
        {
            return new[] { new TranscodedTerm(identifier, text) };
        }

        /// <summary>
        /// Returns null for a null or empty list. Otherwise it returns a new one-element array
        /// holding a copy of the first term: [a, b] gives [copy of a]. The first element must be
        /// non-null, since its fields are read.
        /// </summary>
        public static TranscodedTerm[] ArrayOfFirstItem(TranscodedTerm[] list)
        {
            if (list == null) { return null; }
            if (list.Length == 0) { return null; }

            return new[] { new TranscodedTerm(list[0]) };
        }

        /// <summary>
        /// Returns the first term itself, not a copy, so changes to the result show in the list. A
        /// null or empty list gives null.
        /// </summary>
        public static TranscodedTerm FirstItem(TranscodedTerm[] list)
        {
            if (list == null) { return null; }
            if (list.Length == 0) { return null; }

            return list[0];
        }

        /// <summary>
        /// Copies both fields; source must be non-null.
        /// </summary>
        public TranscodedTerm(TranscodedTerm source)
        {
            Identifier = source.Identifier;
            Text = source.Text;
        }

        public TranscodedTerm(string identifier, string text)
        {
            Identifier = identifier;
            Text = text;
        }

        /// <summary>
        /// True when both Identifier and Text match, ignoring case: ("A1","Red") matches
        /// ("a1","RED"). Two null strings compare equal. Both terms must be non-null.
        /// </summary>
        public static bool AreTheSame(TranscodedTerm lhv, TranscodedTerm rhv)
        {
            return
                String.Compare(lhv.Identifier, rhv.Identifier, StringComparison.InvariantCultureIgnoreCase) == 0 &&
                String.Compare(lhv.Text, rhv.Text, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Both arrays null gives true; only one null gives false. Different lengths give false.
        /// Otherwise items are compared pairwise in order, so [x, y] against [y, x] gives false.
        /// </summary>
        public static bool AreTheSame(TranscodedTerm[] lhv, TranscodedTerm[] rhv)
        {
            if (lhv == null && rhv == null) { return true; }
            if (lhv == null || rhv == null) { return false; }

            if (lhv.Length != rhv.Length) { return false; }

            for (int lp = 0, max = lhv.Length; lp < max; lp++)
            {
                if (!AreTheSame(lhv[lp], rhv[lp])) { return false; }
            }

            return true;
        }
    }
}
