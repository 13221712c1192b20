using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>
    /// One prescriber authorization a pharmacy asks for in a change request (an NCPDP MessageRequestSubCode),
    /// with the prescriber's answer.
    /// </summary>
    public class RxAuthorization
    {
        /// <summary>The MessageRequestSubCode.</summary>
        public string Code { get; set; }
        /// <summary>The prescriber's answer (the number or statement asked for).</summary>
        public string Value { get; set; }
        public List<string> Errors { get; set; } = new List<string>();

        /// <summary>One authorization per sub code of the request.</summary>
        public static List<RxAuthorization> RxAuthorizationsFactory(IEnumerable<string> messageRequestSubCodes)
        {
            return (messageRequestSubCodes ?? Enumerable.Empty<string>()).Where(c => !string.IsNullOrEmpty(c)).Select(c => new RxAuthorization { Code = c }).ToList();
        }

        /// <summary>Checks the answer; the errors found are also kept in <see cref="Errors"/>.</summary>
        public List<string> ValidateRxAuthorizationItem()
        {
            Errors = new List<string>();
            if (string.IsNullOrWhiteSpace(Value))
            {
                Errors.Add($"Prescriber authorization {Code} has no value.");
            }
            return Errors;
        }
    }
}
