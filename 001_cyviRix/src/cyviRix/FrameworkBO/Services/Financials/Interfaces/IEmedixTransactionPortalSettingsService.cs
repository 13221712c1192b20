/*
 * Declares how portal settings are built, either for statements from an HL7 partner Guid and a
 * request, or for claims from a clearinghouse Guid.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using System;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixTransactionPortalSettingsService
    {
        EmedixTransactionPortalSettings GetStatementSettings(Guid hl7PartnerUid, SendFileStatementRequest request);

        /// <summary>
        /// overrideSubmissionMode is optional and nullable, so omitting it passes null.
        /// </summary>
        EmedixTransactionPortalSettings GetClaimSettings(Guid emedixClaimClearinghouseUid, SubmissionModeEnum? overrideSubmissionMode = null);
        
        SubmissionModeEnum GetSubmissionMode(EmedixTransactionPortalConnectionMode connectionMode);
        
        string GetCategoryAndResponseCodeDetails(
                string totalClaimChargeAmount,
                string claimPaymentAmount,
                string categoryCodeExternalId,
                string responseCodeExternalId);

    }
}
