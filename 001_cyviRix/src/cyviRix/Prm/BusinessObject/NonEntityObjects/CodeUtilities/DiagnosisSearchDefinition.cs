using System;
using System.Linq;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.CodeUtilities
{
    /// <summary>
    /// Diagnosis code criteria as stored with a rule or a search definition list row: items separated by commas,
    /// semicolons or line breaks, each a code ("E11.9"), a range ("E10-E14.9", inclusive), or a prefix ("E11*").
    /// Codes compare without case and dots. A definition that is only a Guid refers to a ListDiagnosisSearchDefinition row
    /// (<see cref="DiagnosisSearchDefinitionUid"/>), whose criteria the caller loads.
    /// </summary>
    public class DiagnosisSearchDefinition : IDiagnosisSearchDefinition
    {
        readonly string[] items;

        public DiagnosisSearchDefinition(string definition)
        {
            Definition = definition;
            Guid uid;
            if (Guid.TryParse((definition ?? "").Trim(), out uid))
            {
                DiagnosisSearchDefinitionUid = uid;
                items = new string[0];
            }
            else
                items = (definition ?? "").Split(new[] { ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).Where(i => i.Length > 0).ToArray();
        }

        /// <summary>The criteria as given.</summary>
        public string Definition { get; private set; }

        /// <summary>The search definition list row the criteria refer to, Guid.Empty when they are given here.</summary>
        public Guid DiagnosisSearchDefinitionUid { get; private set; }

        public bool Includes(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return false;
            var c = Normalize(code);
            foreach (var item in items)
            {
                var dash = item.IndexOf('-');
                if (item.EndsWith("*"))
                {
                    if (c.StartsWith(Normalize(item.TrimEnd('*')), StringComparison.Ordinal))
                        return true;
                }
                else if (dash > 0)
                {
                    string from = Normalize(item.Substring(0, dash)), to = Normalize(item.Substring(dash + 1));
                    if (string.CompareOrdinal(c, from) >= 0 && (string.CompareOrdinal(c, to) <= 0 || c.StartsWith(to, StringComparison.Ordinal)))
                        return true;
                }
                else if (c == Normalize(item))
                    return true;
            }
            return false;
        }

        static string Normalize(string code)
        {
            return code.Replace(".", "").Trim().ToUpperInvariant();
        }
    }
}
