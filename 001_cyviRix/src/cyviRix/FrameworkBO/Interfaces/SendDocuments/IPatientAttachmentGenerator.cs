/*
 * Creates patient attachments from different sources: CCD content built from CDA sections,
 * formatting models or CDA section templates, and formatting templates. Each call takes the
 * attachment type, the patient and a referral key, and returns a Guid wrapped in a CommandResult.
 */
using AppService.Core.Models.FND.DPN;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Util.ChartAccess;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using Framework.Context;
    using Prm.BusinessObject;

    public interface IPatientAttachmentGenerator
    {
        CommandResult<Guid> GenerateCCDAttachment(ObjectContext objectContext, string purpose, Guid[] cdaSectionUids, Guid attachmentTypeUid, PatientReferralKey patientReferralKey, Guid patientUid, Guid visitUid, Guid carePlanUid, NeoDate startDate, NeoDate endDate);

        CommandResult<Guid> GenerateDocumentsFromFormattingModelOrCdaSection(ObjectContext objectContext,
            string purpose,
            List<ViewFindFormattingModelCDA.FormattingModelCDA> templates,
            Guid attachmentTypeUid, PatientReferralKey patientReferralKey,
            Guid patientUid,
            Guid visitUid,
            Guid visitProcedureUid,
            Guid recipientProviderUid,
            Guid carePlanUid,
            NeoDate startDate,
            NeoDate endDate);

        /// <summary>
        /// Uses the same template sources as the call above, but is tied to a visit procedure order
        /// action and the current user instead of a procedure ID and recipient provider, and
        /// restrictedPatient is optional.
        /// </summary>
        CommandResult<Guid> GenerateDocumentsFromFormattingModelOrCdaSectionByVisitProcedure(ObjectContext objectContext,
            string purpose,
            List<ViewFindFormattingModelCDA.FormattingModelCDA> templates,
            Guid attachmentTypeUid,
            PatientReferralKey patientReferralKey,
            Guid patientUid,
            Guid visitUid,
            CurrentUserDto currentUser,
            VisitProcedureOrderAction visitProcedureOrderAction,
            Guid carePlanUid,
            NeoDate startDate,
            NeoDate endDate,
            RestrictedPatient restrictedPatient = null);

        /// <summary>
        /// Takes no visit, care plan or date-range inputs, unlike the other generators here.
        /// </summary>
        CommandResult<Guid> GenerateFormattingTemplateAttachment(ObjectContext objectContext,
            string purpose,
            Guid[] formattingTemplateUids,
            Guid attachmentTypeUid,
            PatientReferralKey patientReferralKey, Guid patientUid, Guid recipientProviderUid,
            Guid uid);
    }
}
