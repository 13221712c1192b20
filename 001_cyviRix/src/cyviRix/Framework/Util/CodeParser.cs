using System;
using System.Linq;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Matches a code against a rule's code list: entries separated by commas, semicolons or white
    /// space, each a single code ("250.00"), an inclusive range ("99201-99205") or a prefix ending in
    /// '*' ("250.*"). Matching ignores case and surrounding blanks.
    /// </summary>
    public class CodeParser
    {
        private static readonly char[] Separators = { ',', ';', ' ', '\t', '\r', '\n' };

        public string Codes { get; set; }

        public bool IsCodePresent(string code)
        {
            code = (code ?? string.Empty).Trim();
            if (code.Length == 0 || string.IsNullOrEmpty(Codes))
            {
                return false;
            }

            return Codes.Split(Separators, StringSplitOptions.RemoveEmptyEntries).Any(entry => Matches(entry.Trim(), code));
        }

        private static bool Matches(string entry, string code)
        {
            if (entry.EndsWith("*"))
            {
                return code.StartsWith(entry.TrimEnd('*'), StringComparison.OrdinalIgnoreCase);
            }

            int dash = entry.IndexOf('-', 1);
            if (dash > 0)
            {
                string low = entry.Substring(0, dash).Trim(), high = entry.Substring(dash + 1).Trim();
                return code.Length == low.Length
                    && string.Compare(code, low, StringComparison.OrdinalIgnoreCase) >= 0
                    && string.Compare(code, high, StringComparison.OrdinalIgnoreCase) <= 0;
            }

            return string.Equals(entry, code, StringComparison.OrdinalIgnoreCase);
        }
    }
}
