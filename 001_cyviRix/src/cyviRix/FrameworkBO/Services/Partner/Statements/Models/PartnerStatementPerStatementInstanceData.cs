/*
 * Working data for one statement as it moves through creation: outcome and error texts, the
 * responsible party, and the uids of its attachment and batch process detail. It also holds the
 * financial center and partner id, and the generated XML and PDF.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    [Serializable]
    public class PartnerStatementPerStatementInstanceData
    {
        public bool IsSuccess { get; set; }

        public string ErrorSummary { get; set; }

        public string ErrorDetails { get; set; }

        public string ResponsiblePartyExternalId { get; set; }

        public Guid ResponsiblePartyUid { get; set; }

        public Guid AttachmentUid { get; set; }

        public Guid BatchProcessDetailUid { get; set; }

        public string FinancialCenter { get; set; }

        public string PartnerId { get; set; }

        public string Xml { get; set; }

        public string Pdf { get; set; }

        /// <summary>
        /// Copies all eleven properties into a new instance. Strings are immutable and Guids are
        /// values, so later changes to the copy never reach the source. A null source throws
        /// NullReferenceException.
        /// </summary>
        public static PartnerStatementPerStatementInstanceData Clone(PartnerStatementPerStatementInstanceData source)
        {
            return new PartnerStatementPerStatementInstanceData
            {
                IsSuccess = source.IsSuccess,
                ErrorSummary = source.ErrorSummary,
                ErrorDetails = source.ErrorDetails,
                ResponsiblePartyExternalId = source.ResponsiblePartyExternalId,
                ResponsiblePartyUid = source.ResponsiblePartyUid,
                AttachmentUid = source.AttachmentUid,
                BatchProcessDetailUid = source.BatchProcessDetailUid,
                FinancialCenter = source.FinancialCenter,
                PartnerId = source.PartnerId,
                Xml = source.Xml,
                Pdf = source.Pdf
            };
        }
    }
}
