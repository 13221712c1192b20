/*
 * Turns person names into CDA PN elements, where an absent part is omitted instead of sent as an
 * empty array.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Support
{
    /// <summary>
    /// CDA person names (PN); first and middle names become given names, empty parts are left out.
    /// </summary>
    public class NameHelper
    {
        public PN CreateName(PersonName name)
        {
            return new PN
            {
                use = name.Use,
                prefix = Parts(name.Prefix),
                given = Parts(name.FirstName, name.MiddleName),
                family = Parts(name.LastName),
                suffix = Parts(name.Suffix)
            };
        }

        public IEnumerable<PN> CreateNames(IEnumerable<PersonName> names)
        {
            return (names ?? Enumerable.Empty<PersonName>()).Select(CreateName);
        }

        /// <summary>
        /// Returns null rather than an empty array, so a part with no values drops its element. For
        /// example, FirstName "Ann" with a null MiddleName gives given ["Ann"], and an empty
        /// LastName leaves family null.
        /// </summary>
        private static string[] Parts(params string[] parts)
        {
            var present = parts.Where(p => !string.IsNullOrEmpty(p)).ToArray();
            return present.Length == 0 ? null : present;
        }
    }
}
