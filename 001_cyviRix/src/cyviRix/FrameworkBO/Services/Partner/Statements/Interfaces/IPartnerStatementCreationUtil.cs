using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	public interface IPartnerStatementCreationUtil
	{
		/// <summary>
		/// Returns the responsible parties that can be selected for the request.
		/// </summary>
		List<Guid> GetSelectableResponsiblePartyUids(PartnerStatementCreationRequest statementCreationRequest);

		/// <summary>
		/// Here we are initializing the loop over all available statements, one by one
		/// </summary>
		void InitFromRequest(PartnerStatementCreationRequest statementCreationRequest, IEnumerable<string> responsiblePartyExternalIds);

		/// <summary>
		/// Checks if the statement instance data is capable of becoming an object
		/// </summary>
		bool IsSelectable(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData);

		/// <summary>
		/// Dump the error for storing it on the sever
		/// </summary>
		void SetCreationError(PartnerStatementCreationRequest statementCreationRequest, string error);

		/// <summary>
		/// Records an error on a single statement, keeping a short summary separate from the full
		/// details.
		/// </summary>
		void SetStatementDtoError(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData, string errorSummary, string errorDetails);
	}
}
