/*
 * Carries a statement creation run through its steps: the statements, the requested statements,
 * batch identity, outcome, counts and XML-file options. The constructor sets both statement
 * collections to empty lists and XmlFileCreation to a new instance. Readers can therefore
 * enumerate them and read options without null checks, unless a caller assigns null later.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
	public class PartnerStatementCreationRequest
	{
		public IEnumerable<PartnerStatementPerStatementInstanceData> Statements;
		public IEnumerable<PartnerStatementPerStatementInstanceData> RequestedStatements;

		public bool IsSuccess { get; set; }
		public string Error { get; set; }
		public string BatchProcessName { get; set; }
		public int GeneratedDocumentCount { get; set; }
		public int MaxResponsibleParties { get; set; }
		/// <summary>
		/// Guid.Empty here means no batch process. The batch deleter returns early in that case.
		/// </summary>
		public Guid BatchProcessUid { get; set; }

		public Guid IntegrationPartnerUid { get; set; }

		// xml specific
		public XmlFileCreationParameters XmlFileCreation { get; set; }

		public PartnerStatementCreationRequest()
		{
			Statements = new List<PartnerStatementPerStatementInstanceData>();
			RequestedStatements = new List<PartnerStatementPerStatementInstanceData>();
			XmlFileCreation = new XmlFileCreationParameters();
		}

		/// <summary>
		/// Options for the XML-file path. Every flag defaults to false and Hl7PartnerUid defaults
		/// to Guid.Empty until set.
		/// </summary>
		public class XmlFileCreationParameters
		{
			public bool SkipPdfGeneration { get; set; }
			public bool DeleteBatchOnCompletion { get; set; }
			public bool ArchiveOnCreation { get; set; }
			public bool DisableParameterResetOnCompletion { get; set; }
			public bool DisableAutoStartDetail { get; set; }
			public Guid Hl7PartnerUid { get; set; }
		}
	}
}
