namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
	/// <summary>
	/// The steps of partner statement processing, listed in their pipeline order.
	/// </summary>
	public enum PartnerStatementActions
	{
		/// <summary>
		/// Undefined is the default value, so an action left unset does not match any real step.
		/// </summary>
		Undefined,

		/// <summary>
		/// Creates a batch with files to be processed
		/// </summary>
		BatchCreator, 

		/// <summary>
		/// Uses the xml files to query their appropriate estore to create additinal instrctions for the partner
		/// </summary>
		GenerateSummaryAndDetails,

		/// <summary>
		/// Uses the xml files to build out pdf details
		/// </summary>
		GenerateDetails,

		/// <summary>
		/// Creates attachments on workstreams
		/// </summary>
		CreateAttachments,

		/// <summary>
		/// Retrieves results llooking over files created in the sftp
		/// </summary>
		ResultRetriever,

		/// <summary>
		/// Sends files up to the appropriate partner
		/// </summary>
		SendToPartner,

		/// <summary>
		/// Performs an cleanup action
		/// </summary>
		Completer,

		/// <summary>
		/// This is the case were we will be deleteding the folder for a processed batch
		/// </summary>
		BatchDeleter,
    }
}
