/*
 * Describes one provider who receives a summary. It holds recipient and relationship identifiers,
 * a disclosure reason that defaults to a system value, the documents to format, attachment group
 * identifiers, an opaque tag and a cancel flag.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;

namespace FrameworkBO.FNC
{
    public class SummaryRecipientProvider
    {
        public bool IsMedicalServicesProvider;
        public Guid RecipientProviderUid = Guid.Empty;
        public Guid PatientProviderRelationshipUid = Guid.Empty;
        public Guid DisclosureReasonUid = SystemGuid.ListDisclosureReasonCompleteChartSummary;
        public List<SummaryFormattingCDADocument> FormattingCDADocumentList;
        public object BlackBoxTag;
        public List<Guid> RelAttachmentGroupUidList;
        public bool Cancel;

        /// <summary>
        /// Both lists start empty rather than null, and the three-argument constructor chains here
        /// so it gets them too.
        /// </summary>
        public SummaryRecipientProvider()
        {
            this.FormattingCDADocumentList = new List<SummaryFormattingCDADocument>();
            this.RelAttachmentGroupUidList = new List<Guid>();
        }

        public SummaryRecipientProvider(Guid recipientProviderUid, Guid patientProviderRelationshipUid, bool isMedicalServicesProvider = false)
            : this()
        {
            this.RecipientProviderUid = recipientProviderUid;
            this.PatientProviderRelationshipUid = patientProviderRelationshipUid;
            this.IsMedicalServicesProvider = isMedicalServicesProvider;
        }
    }
}
