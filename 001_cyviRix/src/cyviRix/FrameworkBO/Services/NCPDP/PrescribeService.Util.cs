using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.NCPDP;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// The members the other PrescribeService parts call that stand in ePrescribeUtil, the static
    /// version of this service.
    /// </summary>
    public partial class PrescribeService
    {
        /// <summary>
        /// Cache for GetRefillResponseHoursStale: read once from the product parameter, 48 when unset.
        /// </summary>
        private static int? refillResponseHoursStale;

        private readonly IRxParseDirectionService _rxParseDirectionService = new RxParseDirectionService();

        /// <summary>
        /// The value as written into a SCRIPT message: "" for null, "True"/"False" for bools,
        /// otherwise its text with whitespace runs compacted (ePrescribeUtil.Scrub).
        /// </summary>
        public string Scrub(object obj)
        {
            return ePrescribeUtil.Scrub(obj);
        }

        public bool HasNotReadyToPrescribeItems(Visit vis)
        {
            return ePrescribeUtil.HasNotReadyToPrescribeItems(vis);
        }

        /// <summary>The visit's medications ready to prescribe and not yet prescribed (ePrescribeUtil.UnprescribedCount).</summary>
        public int UnprescribedCount(Visit vis)
        {
            return ePrescribeUtil.UnprescribedCount(vis);
        }

        /// <summary>
        /// A zip fits ePrescribing when it has at most 9 characters, all digits.
        /// </summary>
        private bool zipValidate(string zip)
        {
            return zip.Length <= 9 && zip.All(char.IsDigit);
        }

        /// <summary>The NPI with its last digit replaced by the Luhn check digit, as ePrescribeUtil computes it.</summary>
        private static string LunhCheckDigits(string npi) => ePrescribeUtil.LunhCheckDigits(npi);
    }
}
