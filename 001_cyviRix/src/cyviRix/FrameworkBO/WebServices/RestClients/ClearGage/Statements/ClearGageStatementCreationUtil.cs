/*
 * Shared helpers for the statement steps. They build the requested statements from an incoming
 * request, decide which statements are usable, and record errors on the run DTO or on single
 * statements. An error on a statement makes it unselectable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
	public class ClearGageStatementCreationUtil : IClearGageStatementCreationUtil
	{
		public List<Guid> GetSelectableResponsiblePartyUids(ClearGageStatementCreationDto statementCreationDto)
		{
			// Duplicate uids collapse through Distinct; for example, two selectable statements for
			// one party yield one uid.
			List<Guid> uids = statementCreationDto.RequestedStatements
				.Where(statementDto => IsSelectable(statementDto))
				.Select(statementDto => statementDto.ResponsiblePartyUid)
				.Distinct()
				.ToList();
			return uids;
		}

		public void InitFromRequest(
			ClearGageStatementCreationDto statementCreationDto, ClearGateStatementRequest request)
		{
			HashSet<string> uniqueIds = new HashSet<string>();
			bool IsDuplicate(string externalId)
			{
				return !uniqueIds.Add(externalId);
			}

			var statements = new List<ClearGageStatementDto>();
			
			// With no ids the method returns early, and RequestedStatements keeps its previous
			// value rather than becoming empty.
			if (request.ResponsiblePartyExternalIds == null || request.ResponsiblePartyExternalIds.Count == 0)
				return;
			
			foreach (string requestResponsiblePartyExternalId in request.ResponsiblePartyExternalIds)
			{
				// HashSet.Add returns false for a repeat, so the ids [A, B, A] produce two
				// statements, A and B.
				if (IsDuplicate(requestResponsiblePartyExternalId))
					continue;
				
				var statementDto = new ClearGageStatementDto()
				{
					ResponsiblePartyUid = Guid.Empty,
					ResponsiblePartyExternalId = requestResponsiblePartyExternalId,
					IsSuccess = true,
					Pdf = null,
					Xml = null
				};
				
				statements.Add(statementDto);
			}

			statementCreationDto.RequestedStatements = statements;
		}

		public bool IsSelectable(ClearGageStatementDto statementDto)
		{
			if (statementDto == null)
				return false;

			// All three conditions must hold; SetStatementDtoError clears IsSuccess and sets
			// ErrorDetails, so it deselects the statement.
			return
				statementDto.IsSuccess &&
				string.IsNullOrEmpty(statementDto.ErrorDetails) &&
				statementDto.ResponsiblePartyUid != Guid.Empty;
		}

		public void SetCreationError(ClearGageStatementCreationDto statementCreationDto, string error)
		{
			statementCreationDto.IsSuccess = false;
			statementCreationDto.Error = error;
		}

		public void SetStatementDtoError(ClearGageStatementDto statementDto, string errorSummary, string errorDetails)
		{
			statementDto.IsSuccess = false;
			statementDto.ErrorSummary = errorSummary;
			statementDto.ErrorDetails = errorDetails;
			cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger.Current
				.Error($"ClearGage Statement Error - ExternalId: {statementDto.ResponsiblePartyExternalId}" +
				       $"  {statementDto.BatchProcessDetailUid} {errorSummary}, {errorDetails}");
		}
	}
}
