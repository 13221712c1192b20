/*
 * Drives a statement batch for requested responsible parties and turns its output into
 * per-statement DTOs. A batch process is created with the caller's parameters and polled through
 * IsBatchRunning. Requested statements get their AccountResponsiblePartyUid by matching external
 * ids, and that uid selects their rows from the joined BatchProcessDetail/StatementBatchDetail
 * query. Each row becomes a cloned DTO carrying its PDF as Base64, the escaped statement XML, the
 * financial center name and a ClearGage id. SetResponsiblePartyUids must run before
 * LoadGeneratedStatementData, which must run before SetBatchProcessCompleted, because the
 * completion step reads the Statements list that loading rebuilds.
 */
using Dapper;
using FrameworkBO.BatchProcessHandlers;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.DB;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.StatementBatch;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    /// <summary>
    /// Holds no state besides the injected collaborators, and every method works on the caller's
    /// ObjectContext, so pending changes and saves belong to the caller.
    /// </summary>
    public class ClearGageStatementRepository : IClearGageStatementRepository
    {
		private readonly BatchProcessServiceFactory batchProcessServiceFactory;
		private readonly IClearGageStatementCreationUtil clearGageStatementCreationUtil;
		private readonly StatementBatchProcessCreator statementBatchProcessCreator;
		private readonly IClearGageIdLookup clearGageIdLookup;

		public ClearGageStatementRepository(
			IClearGageStatementCreationUtil clearGageStatementCreationUtil,
			BatchProcessServiceFactory batchProcessServiceFactory,
			StatementBatchProcessCreator statementBatchProcessCreator,
			IClearGageIdLookup clearGageIdLookup
		)
		{
			this.clearGageStatementCreationUtil = clearGageStatementCreationUtil;
			this.statementBatchProcessCreator = statementBatchProcessCreator;
			this.batchProcessServiceFactory = batchProcessServiceFactory;
			this.clearGageIdLookup = clearGageIdLookup;
		}

		/// <summary>
		/// Returns (Guid.Empty, null) when the creator yields no batch process, so callers must
		/// check the Guid before polling. The parameters are set only after creation and then saved
		/// with business rules bypassed.
		/// </summary>
		public Tuple<Guid, string> CreateBatchProcess(ObjectContext objectContext, string batchParameters, string batchNamePrefix)
		{
			var batchProcess = statementBatchProcessCreator.Create(objectContext, startBatchProcess: true, batchNamePrefix: batchNamePrefix);
			if (batchProcess == null)
				return new Tuple<Guid, string>(Guid.Empty, null);

			batchProcess.Parameters = batchParameters;
			objectContext.SaveChanges(bypassBusinessRules: true);

			cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger.Current.Info($"ClearGage BatchProcess Created Name: {batchProcess.Name} BatchProcessUid: {batchProcess.BatchProcessUid}");
			return new Tuple<Guid, string>(batchProcess.BatchProcessUid, batchProcess.Name);
		}

		/// <summary>
		/// Builds a new DBContext on each call against the same server and database as the
		/// ObjectContext; the caller owns and disposes it.
		/// </summary>
		public IDBContext CreateDbContext(ObjectContext objectContext)
		{
			var dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);
			return dbContext;
		}

		public PRMServerContext CreatePrmServerContext(ObjectContext objectContext)
		{
			var prmServerContext = batchProcessServiceFactory.CreatePrmServerContext(objectContext, false);
			return prmServerContext;
		}

		public List<BatchProcessStatementResultDto> GetBatchProcessStatementResults(ObjectContext objectContext, Guid batchProcessUid)
		{
			var connectionString = SqlLib.GetConnectionString(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);
			using (var conn = new SqlConnection(connectionString))
			{
				// StatementBatchDetailUid is joined to BatchProcessDetailUid, so each statement
				// detail shares its key with its batch process detail row. The rows cover every
				// responsible party in the batch and are split per party later.
				var sql = @"SELECT bpd.BatchProcessDetailUid, 
                                            sbd.StatementBatchDetailUid, 
                                            sbd.AccountResponsiblePartyUid, 
                                            sbd.AttachmentUid,
                                            sbd.CompletionStatus,
                                            sbd.FinancialCenterUid,
                                            bpd.Selected,
                                            bpd.Error,
                                            sbd.StatementXml
                                    FROM BatchProcessDetail bpd
                                    INNER JOIN StatementBatchDetail sbd ON sbd.StatementBatchDetailUid = bpd.BatchProcessDetailUid
                                    WHERE bpd.BatchProcessUid = @id";

				var results = conn.Query<BatchProcessStatementResultDto>(sql, new { id = batchProcessUid }).ToList();
				return results.ToList();
			}
		}

		/// <summary>
		/// An empty list returns at once, because the Guid overload of GetResponsibleParties
		/// returns null for empty input and the Select would then fail.
		/// </summary>
		public List<OnDemandResponsiblePartyInfoDto> GetListOfResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties)
		{
			if (!viewResponsibleParties.Any())
			{
				return new List<OnDemandResponsiblePartyInfoDto>();
			}

			var results = GetResponsibleParties(objectContext, viewResponsibleParties);
			return results.Select(vrp => new OnDemandResponsiblePartyInfoDto { AccountResponsiblePartyUid = vrp.AccountResponsiblePartyUid, ExternalId = vrp.ExternalID, Name = vrp.Name }).ToList();
		}

		/// <summary>
		/// Falls back to 50 when the ClearGage.MaxResponsibleParties parameter row is missing or
		/// holds no integer value.
		/// </summary>
		public int GetMaxResponsibleParties(ObjectContext objectContext)
		{
			var listProductParameter = new ListProductParameterFactory(objectContext).FindFirst(Qualifier.Format("ParameterName = 'ClearGage.MaxResponsibleParties'")) as ListProductParameter;
			if (listProductParameter == null || !listProductParameter.IntegerValueNull.HasValue)
			{
				const int default_max = 50;
				return default_max;
			}

			return listProductParameter.IntegerValue;
		}

		/// <summary>
		/// Returns null when no RawAttachment has the uid. GetAttachmentPdf turns that null into an
		/// empty string.
		/// </summary>
		public byte[] GetStatementPdf(ObjectContext objectContext, Guid attachmentUid)
		{
			var factory = new RawAttachmentFactory(objectContext);
			var rawAttachment = factory.FindObject(attachmentUid);
			if (rawAttachment == null)
				return null;

			return rawAttachment.AttachmentContent;
		}

		/// <summary>
		/// Returns false both when the run mode is Normal and when the batch process has recorded
		/// an error; errorText tells those two cases apart. It throws when the batch process is
		/// missing, whereas SetBatchProcessCompleted records an error instead.
		/// </summary>
		public bool IsBatchRunning(ObjectContext objectContext, Guid batchProcessUid, out string errorText)
		{
			errorText = string.Empty;
			// The BatchProcess lookup and every check run inside this ObjectContextUnloadType
			// scope for BatchProcess, which is disposed when the method returns.
			using (new ObjectContextUnloadType(objectContext, typeof(BatchProcess)))
			{
				var batchProcess = GetBatchProcess(objectContext, batchProcessUid);
				if (batchProcess == null)
				{
					throw new InvalidOperationException($"Unable to find BatchProcess for {batchProcessUid}");
				}

				if (batchProcess.RunMode == BatchProcess.RunModes.Normal)
				{
					return false;
				}

				if (!string.IsNullOrEmpty(batchProcess.Error))
				{
					errorText = batchProcess.Error;	// batch process has gone into an errored state so report it as such
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// The Completed status and the Printed flags on detail rows are written by a single
		/// SaveChanges. A missing batch process leaves both unchanged.
		/// </summary>
		public void SetBatchProcessCompleted(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
		{
			var batchProcess = GetBatchProcess(objectContext, statementCreationDto.BatchProcessUid);
			if (batchProcess == null)
			{
				clearGageStatementCreationUtil.SetCreationError(statementCreationDto, $"Unable to set completion status, no BatchProcess {statementCreationDto.BatchProcessUid}");
				return;
			}

			// Status is set before the detail rows are updated, but neither change is stored until
			// SaveChanges runs.
			batchProcess.Status = BatchProcess.Statuss.Completed;

			SetCompletionStatusOnStatementBatchDetailRows(objectContext, statementCreationDto);
			objectContext.SaveChanges(bypassBusinessRules: true);
		}

		/// <summary>
		/// LoadResponsibleParties returns null when no successful statement has an external id, so
		/// there is nothing to match. A requested statement whose external id matches no party
		/// keeps its current ResponsiblePartyUid.
		/// </summary>
		public void SetResponsiblePartyUids(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
		{
			var viewResponsibleParties = LoadResponsibleParties(objectContext, statementCreationDto);
			if (viewResponsibleParties == null)
				return;

			// Each party is compared against every requested statement, so one external id can set
			// the uid on several statements. If two parties share an external id, the one visited
			// last wins.
			foreach (var viewResponsibleParty in viewResponsibleParties)
			{
				foreach (var statement in statementCreationDto.RequestedStatements)
				{
					if (statement.ResponsiblePartyExternalId == viewResponsibleParty.ExternalID)
						statement.ResponsiblePartyUid = viewResponsibleParty.AccountResponsiblePartyUid;
				}
			}
		}

		/// <summary>
		/// Runs the SQL query once for the whole batch and hands the rows to the rebuild, which
		/// replaces statementCreationDto.Statements.
		/// </summary>
		public void LoadGeneratedStatementData(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
		{
			var results = GetBatchProcessStatementResults(objectContext, statementCreationDto.BatchProcessUid);
			UpdateClearGageStatementWithGeneratedStatementData(objectContext, statementCreationDto, results);
		}

		/// <summary>
		/// Returns null when the ClearGage integration partner row is missing or its
		/// AdditionalOutboundXML is empty. Otherwise the credentials are deserialized from that
		/// XML.
		/// </summary>
		public ClearGageCredentials GetClearGageCredentials(ObjectContext objectContext)
		{
			var listIntegrationPartner = new ListIntegrationPartnerFactory(objectContext).FindUnique("IntegrationPartnerUid={0}", SystemGuid.ListIntegrationPartnerClearGageUid);
			if ((listIntegrationPartner == null) || string.IsNullOrEmpty(listIntegrationPartner.AdditionalOutboundXML))
				return null;

			return XElementObjectSerializer.FromXmlString<ClearGageCredentials>(listIntegrationPartner.AdditionalOutboundXML);
		}

		/// <summary>
		/// Returns null rather than an empty list when no external ids are given. The ids are
		/// combined as OR-ed equality conditions in one fetch.
		/// </summary>
		private IEntityObjectList<ViewResponsibleParty> GetResponsibleParties(ObjectContext objectContext, List<string> externalIds)
		{
			if (!externalIds.Any())
				return null;

			var fetchSpec = new FetchSpecification(typeof(ViewResponsibleParty));

			var qualifier = new DynamicQualifier();
			qualifier.AppendMultipleOrCondition(ViewResponsibleParty.Property.ExternalID, DynamicQualifier.ComparisonType.Equals, externalIds.ToArray());
			fetchSpec.Qualifier = qualifier.Qualifer;

			var viewResponsiblePartys = new ViewResponsiblePartyFactory(objectContext).Find(fetchSpec);
			return viewResponsiblePartys;
		}

		/// <summary>
		/// Same OR-ed fetch keyed on AccountResponsiblePartyUid; empty input also returns null.
		/// </summary>
		private IEntityObjectList<ViewResponsibleParty> GetResponsibleParties(ObjectContext objectContext, List<Guid> accountResponsiblePartyUids)
		{
			if (!accountResponsiblePartyUids.Any())
				return null;

			var fetchSpec = new FetchSpecification(typeof(ViewResponsibleParty));

			var qualifier = new DynamicQualifier();
			qualifier.AppendMultipleOrCondition(ViewResponsibleParty.Property.AccountResponsiblePartyUid, accountResponsiblePartyUids.ToArray());
			fetchSpec.Qualifier = qualifier.Qualifer;

			var viewResponsiblePartys = new ViewResponsiblePartyFactory(objectContext).Find(fetchSpec);
			return viewResponsiblePartys;
		}

		private BatchProcess GetBatchProcess(ObjectContext objectContext, Guid batchProcessUid)
		{
			var batchProcessFactory = new BatchProcessFactory(objectContext);
			return batchProcessFactory.FindObject(batchProcessUid);
		}

		private IEntityObjectList<ViewResponsibleParty> LoadResponsibleParties(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
		{
			// Only successful statements with an external id take part, and Distinct keeps
			// repeated ids out of the OR condition.
			var externalIds = statementCreationDto.RequestedStatements
				.Where(statementDto => statementDto.IsSuccess && !string.IsNullOrEmpty(statementDto.ResponsiblePartyExternalId))
				.Select(statementDto => statementDto.ResponsiblePartyExternalId)
				.Distinct().ToList();

			var viewResponsibleParties = GetResponsibleParties(objectContext, externalIds);
			return viewResponsibleParties;
		}

		/// <summary>
		/// Walks Statements, the list rebuilt by LoadGeneratedStatementData, not
		/// RequestedStatements. Rows with an empty BatchProcessDetailUid or no matching
		/// StatementBatchDetail are skipped silently.
		/// </summary>
		private void SetCompletionStatusOnStatementBatchDetailRows(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
		{
            foreach (var statement in statementCreationDto.Statements)
			{
				if(statement.IsSuccess && statement.BatchProcessDetailUid != Guid.Empty)
				{
					var batchProcessDetail = GetStatementBatchDetail(objectContext, statement.BatchProcessDetailUid);
					if (batchProcessDetail != null)
						batchProcessDetail.CompletionStatus = StatementBatchDetail.CompletionStatuss.Printed;
				}
            }
		}

		private StatementBatchDetail GetStatementBatchDetail(ObjectContext objectContext, Guid statementBatchDetailUid)
		{
			var factory = new StatementBatchDetailFactory(objectContext);
			return factory.FindObject(statementBatchDetailUid);
		}

		/// <summary>
		/// The financialCenterNames cache lives for this one call and is shared by all parties. For
		/// example, requested statement A (party P1, two rows) and a failed statement B yield two
		/// clones of A followed by B.
		/// </summary>
		private void UpdateClearGageStatementWithGeneratedStatementData(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto, List<BatchProcessStatementResultDto> results)
		{
			var financialCenterNames = new Dictionary<Guid, string>();

			var statements = new List<ClearGageStatementDto>();
			foreach (var statement in statementCreationDto.RequestedStatements)
			{
				// A successful statement that already has ErrorDetails is not expanded into rows.
				if (statement.IsSuccess && string.IsNullOrEmpty(statement.ErrorDetails))	// skip records that are in error
				{
					// only grab the matching BatchProcessDetail records for the each Responsible Party they have been selected on
					var arpResults = GetBatchProcessStatementResults(results, statement.ResponsiblePartyUid);
					if (!arpResults.Any())
					{
						// This is hit when no row carries the statement's party uid, including
						// when that uid was never resolved and is still Guid.Empty.
						clearGageStatementCreationUtil.SetStatementDtoError(statement, null, $"Internal error - BatchProcessDetail mismatch {statement.ResponsiblePartyUid}");
						continue;
					}

					// Add the new statements for this Responsible Party
					SaveGeneratedStatementData(objectContext, statements, financialCenterNames, statement, arpResults);
				}
			}

			// Error statements are collected only after the loop, so the check sees IsSuccess as
			// left by any error set during it. They are placed after all generated statements.
			AddOnlyErrorsToStatementList(statements, statementCreationDto);
			statementCreationDto.Statements = statements;
		}

		/// <summary>
		/// Produces one clone of the requested statement per result row, so a party with three rows
		/// adds three statements. Rows that carry an error get no PDF.
		/// </summary>
		private void SaveGeneratedStatementData(ObjectContext objectContext, List<ClearGageStatementDto> statements, Dictionary<Guid, string> financialCenterNames, ClearGageStatementDto statement, List<BatchProcessStatementResultDto> arpResults)
		{
			foreach (var arpResult in arpResults)
			{
				var newStatement = ClearGageStatementDto.Clone(statement);
				newStatement.AttachmentUid = arpResult.AttachmentUid;
				newStatement.BatchProcessDetailUid = arpResult.BatchProcessDetailUid;
				newStatement.FinancialCenter = GetFinancialCenterName(objectContext, financialCenterNames, arpResult.FinancialCenterUid);
				newStatement.ClearGageId = GetGlearGageId(objectContext, arpResult.FinancialCenterUid);
				// SecurityElement.Escape replaces XML special characters with entities, so "<a>"
				// becomes "&lt;a&gt;".
				newStatement.Xml = string.IsNullOrEmpty(arpResult.StatementXml) ? null : SecurityElement.Escape(arpResult.StatementXml);
				statements.Add(newStatement);

				if (!string.IsNullOrEmpty(arpResult.Error))
				{
					// The row's Error column holds XML, which is parsed into a summary and details
					// for the DTO.
					var batchError = BatchProcessDetailError.FromXml(arpResult.Error);
					clearGageStatementCreationUtil.SetStatementDtoError(newStatement, batchError.Summary, batchError.Details);
				}
				else
				{
					GetAttachmentPdf(objectContext, newStatement);
				}
			}
		}

		/// <summary>
		/// Credentials are read from the database again for every result row, unlike financial
		/// center names, which are cached. It returns null when no credentials are configured.
		/// </summary>
		private string GetGlearGageId(ObjectContext objectContext, Guid financialCenterUid)
		{
			var clearGageCredentials = GetClearGageCredentials(objectContext);
			if (clearGageCredentials != null)
			{
				return clearGageIdLookup.LookupIdByFinancialCenter(clearGageCredentials, financialCenterUid);
			}

			return null;
		}

		private void AddOnlyErrorsToStatementList(List<ClearGageStatementDto> statements, ClearGageStatementCreationDto statementCreationDto)
		{
            // just take the staements that are in error and add them to the list
            var errorStatements = new List<ClearGageStatementDto>();
			foreach (var statementDto in statementCreationDto.RequestedStatements)
			{
				if (!statementDto.IsSuccess)
				{
					errorStatements.Add(statementDto);
				}
			}

			statements.AddRange(errorStatements);
		}

		/// <summary>
		/// An empty uid returns null without a lookup.
		/// </summary>
		private string GetFinancialCenterName(ObjectContext objectContext, Dictionary<Guid, string> financialCenterNames, Guid financialCenterUid)
		{
			if (financialCenterUid == Guid.Empty)
			{
				return null;
			}

			// not found yet so look it up then add it to the dictionary
			if (financialCenterNames.TryGetValue(financialCenterUid, out string financialCenterName))
			{
				return financialCenterName;
			}

			// A missing center or an empty name is not cached, so that uid is looked up again on
			// each later row.
			var factory = new FinancialCenterFactory(objectContext);
			var financialCenter = factory.FindObject(financialCenterUid);
			if (financialCenter == null || string.IsNullOrEmpty(financialCenter.Name))
			{
				return null;
			}

			financialCenterNames.Add(financialCenterUid, financialCenter.Name);
			return financialCenter.Name;
		}

		private void GetAttachmentPdf(ObjectContext objectContext, ClearGageStatementDto statement)
		{
			// A statement with no attachment keeps an unset Pdf. A statement whose attachment is
			// missing gets an empty string instead.
			if (!statement.IsSuccess || statement.AttachmentUid == Guid.Empty)
				return;

			var pdfContent = GetStatementPdf(objectContext, statement.AttachmentUid);
			statement.Pdf = pdfContent == null ? "" : Convert.ToBase64String(pdfContent);
		}

		/// <summary>
		/// Rows with an empty party uid never match, even when the requested uid is also
		/// Guid.Empty, so unresolved statements get the mismatch error rather than unrelated rows.
		/// </summary>
		private List<BatchProcessStatementResultDto> GetBatchProcessStatementResults(List<BatchProcessStatementResultDto> results, Guid accountResponsiblePartyUid)
		{
			var arpResults = new List<BatchProcessStatementResultDto>();

			foreach (var result in results)
			{
				if (result.AccountResponsiblePartyUid == Guid.Empty || result.AccountResponsiblePartyUid != accountResponsiblePartyUid)
					continue;

				arpResults.Add(result);
			}

			return arpResults;
		}
    }
}
