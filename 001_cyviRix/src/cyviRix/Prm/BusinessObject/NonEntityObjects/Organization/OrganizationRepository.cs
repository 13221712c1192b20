using System;
using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Organization
{
    /// <summary>
    /// Look-ups of the practice's organization directory entries.
    /// </summary>
    public class OrganizationRepository
    {
        /// <summary>
        /// The active entry of the integration partner that is a parent organization (it has no parent of its
        /// own); null when there is none.
        /// </summary>
        public OrganizationDirectory ParentOrganizationDirectory(ObjectContext objectContext, Guid integrationPartnerUid)
        {
            return new OrganizationDirectoryFactory(objectContext)
                .Find("IntegrationPartnerUid = {0} and Inactive = {1}", integrationPartnerUid, false)
                .FirstOrDefault(od => string.IsNullOrEmpty(od.ParentOrganizationID));
        }
    }
}
