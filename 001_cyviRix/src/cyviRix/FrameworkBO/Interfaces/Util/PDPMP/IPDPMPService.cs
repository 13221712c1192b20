/*
 * Declares asynchronous report creation from the UIDs of a service site, patient, provider, visit
 * and message, plus the current user. It also declares a list of PDPMPPartner objects for a
 * context and user.
 */
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    public interface IPDPMPService
    {
        Task<PDPMPReport> CreateReport(
            ObjectContext oc,
            ICurrentUserBase currentUser,
            Guid serviceSiteUid,
            Guid patientUid,
            Guid providerUid,
            Guid visitUid,
            Guid messageUid
            );

        List<PDPMPPartner> GetPartners(
            ObjectContext oc,
            ICurrentUserBase currentUser);
    }
}
