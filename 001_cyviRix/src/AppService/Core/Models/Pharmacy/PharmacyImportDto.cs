/*
 * Criteria for a pharmacy import: four optional string lists and a mail-order flag.
 * AreParametersValid checks that at least one criterion is actually present.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppService.Core.Models.Pharmacy
{
    public class PharmacyImportDto
    {
        public List<string> AreaCodes { get; set; }
        public List<string> Cities { get; set; }
        public bool MailOrderEnabled { get; set; }
        public List<string> PharmacyIds { get; set; }
        public List<string> ZipCodes { get; set; }

        /// <summary>True when at least one import criterion is given.</summary>
        public bool AreParametersValid()
        {
            // Null lists and null or empty entries count as absent, but whitespace does not. For
            // example, Cities [" "] passes, while Cities [""] alone fails.
            return MailOrderEnabled || new[] { AreaCodes, Cities, ZipCodes, PharmacyIds }.Any(list => list != null && list.Any(x => !string.IsNullOrEmpty(x)));
        }
    }
}
