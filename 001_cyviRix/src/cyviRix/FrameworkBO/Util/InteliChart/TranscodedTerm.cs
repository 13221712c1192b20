/*
 * Represents a coded term as an Identifier with display Text. Helpers wrap one term in an array,
 * take the first element of an array, and compare single terms or whole arrays without regard to
 * case.
 */
using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public class TranscodedTerm
    {
        public string Identifier;
        public string Text;

        public static TranscodedTerm[] TranscodedTerms(string indetifier, string text)
        {
            var result = new TranscodedTerm[] { new TranscodedTerm(indetifier, text) };
            return result;
        }

        /// <summary>
        /// Returns a one-element array holding a new copy of the first term, so reassigning
        /// Identifier or Text on the result does not change the source. Null or empty input gives
        /// null, not an empty array.
        /// </summary>
        public static TranscodedTerm[] ArrayOfFirstItem(TranscodedTerm[] list)
        {
            if (list == null) return null;
            if (list.Length == 0) return null;

            var result = new TranscodedTerm[] { new TranscodedTerm(list[0]) };
            return result;
        }

        /// <summary>
        /// Unlike ArrayOfFirstItem, returns the same instance rather than a copy.
        /// </summary>
        public static TranscodedTerm FirstItem(TranscodedTerm[] list)
        {
            if (list == null) return null;
            if (list.Length == 0) return null;

            var result = list[0];
            return result;
        }

        public TranscodedTerm(TranscodedTerm source)
        {
            Identifier = source.Identifier;
            Text = source.Text;
        }
        public TranscodedTerm(string indetifier, string text)
        {
            Identifier = indetifier;
            Text = text;
        }

        /// <summary>
        /// Both terms are dereferenced, so neither may be null; two null Identifiers compare equal.
        /// </summary>
        public static bool AreTheSame(TranscodedTerm lhv, TranscodedTerm rhv)
        {
            return (string.Compare(lhv.Identifier, rhv.Identifier, StringComparison.InvariantCultureIgnoreCase) == 0
                    && string.Compare(lhv.Text, rhv.Text, StringComparison.InvariantCultureIgnoreCase) == 0
                );
        }

        /// <summary>
        /// Order matters: the same terms in a different order compare unequal. Two null arrays are
        /// equal, but a null and an empty array are not.
        /// </summary>
        public static bool AreTheSame(TranscodedTerm[] lhv, TranscodedTerm[] rhv)
        {
            if (lhv == null && rhv == null)
                return true;
            if (lhv == null || rhv == null)
                return false;
            if (lhv.Length != rhv.Length)
                return false;

            for (var ii = 0; ii < lhv.Length; ii++)
                if (!AreTheSame(lhv[ii], rhv[ii]))
                    return false;

            return true;
        }
    }
}
