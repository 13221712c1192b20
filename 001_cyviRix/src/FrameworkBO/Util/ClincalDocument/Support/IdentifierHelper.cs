using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.WebServices.RestClients.CommonWell;
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Support
{
    /// <summary>
    /// Identifiers of document parts. Practice-issued ids are rooted at the practice's OID: the product's base
    /// OID (as the health-information exchange uses it) followed by the practice's customer number.
    /// </summary>
    public class IdentifierHelper
    {
        public string GetPracticeOid(string customerNumber)
        {
            return string.IsNullOrEmpty(customerNumber) ? CommonWellConstants.baseOid.TrimEnd('.') : CommonWellConstants.baseOid + customerNumber;
        }

        /// <summary>An id the practice issued (e.g. a patient's external id).</summary>
        public IdentifierDataType CreateIdWithCustomerNumber(string customerNumber, string extension)
        {
            return new IdentifierDataType(GetPracticeOid(customerNumber), extension);
        }

        /// <summary>The practice's own id, as the one-item list an organization's ids are.</summary>
        public IList<IdentifierDataType> CreateIdWithCustomerNumberAslist(string customerNumber)
        {
            return new List<IdentifierDataType> { new IdentifierDataType(GetPracticeOid(customerNumber)) };
        }

        public II CreateIdentifier(IdentifierDataType identifier)
        {
            return identifier == null ? new II() : new II { root = identifier.Root, extension = identifier.Extension };
        }

        public IEnumerable<II> CreateIdentifier(IEnumerable<IdentifierDataType> identifiers)
        {
            return (identifiers ?? Enumerable.Empty<IdentifierDataType>()).Select(CreateIdentifier);
        }
    }
}
