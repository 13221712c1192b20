/*
 * Carries settings for one summary document: a CDA flag, template, section, referral, relationship
 * and container identifiers, root object type, name, and an attachment type defaulting to a system
 * value.
 */
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.FNC
{
    public class SummaryFormattingCDADocument
    {
        public bool IsCDA;
        public Guid FormattingTemplateUid = Guid.Empty;
        public Guid CDASectionUid = Guid.Empty;
        public Guid AttachmentTypeUid = SystemGuid.AttachmentType_CCDCDataExchangExport;
        public Guid PatientReferralUid = Guid.Empty;
        public Guid PatientProviderRelationshipUid = Guid.Empty;
        public Guid ContainerUid = Guid.Empty;
        public string RootObjectType = String.Empty;
        public string Name;
    }
}
