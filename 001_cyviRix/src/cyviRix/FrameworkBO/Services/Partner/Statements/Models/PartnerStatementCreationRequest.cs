/*
 * Request object passed through the partner statement actions, which read and write its batch
 * process uid, success flag and error. It also carries the statement lists and the XML file
 * creation options. The constructor fills both lists and the options object, so none of them
 * starts as null.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    public class PartnerStatementCreationRequest
    {
        /// <summary>
        /// The batch creator copies SkipPdfGeneration, DisableParameterResetOnCompletion,
        /// ArchiveOnCreation and DisableAutoStartDetail from these options into parameter and batch
        /// process creation.
        /// </summary>
        public class XmlFileCreationParameters
        {
            public bool SkipPdfGeneration { get; set; }

            public bool DeleteBatchOnCompletion { get; set; }

            public bool ArchiveOnCreation { get; set; }

            public Guid Hl7PartnerUid { get; set; }

            public bool DisableParameterResetOnCompletion { get; set; }

            public bool DisableAutoStartDetail { get; set; }
        }

        public PartnerStatementCreationRequest()
        {
            Statements = new List<PartnerStatementPerStatementInstanceData>();
            RequestedStatements = new List<PartnerStatementPerStatementInstanceData>();
            XmlFileCreation = new XmlFileCreationParameters();
        }

        /// <summary>
        /// Both lists are public fields rather than properties, so mapping and serialization treat
        /// them as fields.
        /// </summary>
        public IEnumerable<PartnerStatementPerStatementInstanceData> Statements;

        public IEnumerable<PartnerStatementPerStatementInstanceData> RequestedStatements;

        public bool IsSuccess { get; set; }

        public string Error { get; set; }

        public string BatchProcessName { get; set; }

        public int GeneratedDocumentCount { get; set; }

        public int MaxResponsibleParties { get; set; }

        public Guid BatchProcessUid { get; set; }

        public Guid IntegrationPartnerUid { get; set; }

        public XmlFileCreationParameters XmlFileCreation { get; set; }
    }
}
