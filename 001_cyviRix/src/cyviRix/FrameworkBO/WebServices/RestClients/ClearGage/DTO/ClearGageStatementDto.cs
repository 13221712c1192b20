/*
 * Per responsible party statement record serialized as JSON, with success flag, error text,
 * identifiers and the XML and PDF content.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    using Newtonsoft.Json;

    [Serializable]
    public class ClearGageStatementDto
    {
        public bool IsSuccess { get; set; }
        public string ErrorSummary { get; set; }
        public string ErrorDetails { get; set; }
        public string ResponsiblePartyExternalId { get; set; }
        public string ClearGageId { get; set; }
        public string FinancialCenter { get; set; }
        public string Xml { get; set; }
        public string Pdf { get; set; }

        /// <summary>
        /// This and the next two Guids are left out of the JSON, so they survive only in memory and
        /// through Clone.
        /// </summary>
        [JsonIgnore]
        public Guid ResponsiblePartyUid { get; set; }

        [JsonIgnore]
        public Guid AttachmentUid { get; set; }

        [JsonIgnore]
        public Guid BatchProcessDetailUid { get; set; }

        /// <summary>
        /// Copies every property, including the JSON-ignored Guids, into a new instance; strings
        /// are shared but cannot change, and a null source throws NullReferenceException.
        /// </summary>
        public static ClearGageStatementDto Clone( ClearGageStatementDto source )
        {
            var result = new ClearGageStatementDto()
            {
                IsSuccess = source.IsSuccess,
                ErrorSummary = source.ErrorSummary,
                ErrorDetails = source.ErrorDetails,
                ResponsiblePartyExternalId = source.ResponsiblePartyExternalId,
                ResponsiblePartyUid = source.ResponsiblePartyUid,
                AttachmentUid = source.AttachmentUid,
                BatchProcessDetailUid = source.BatchProcessDetailUid,
                FinancialCenter = source.FinancialCenter,
                ClearGageId = source.ClearGageId,
                Xml = source.Xml,
                Pdf = source.Pdf
            };

            return result;
        }
    }
}
