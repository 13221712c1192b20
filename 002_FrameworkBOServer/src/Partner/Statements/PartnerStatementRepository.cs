/*
 * Builds statement batch processes for partner statement requests, reads back the per-statement
 * rows each batch produces, and merges them into the caller's PartnerStatementCreationRequest.
 * SetResponsiblePartyUids first turns each requested statement's external id into an
 * AccountResponsiblePartyUid, because LoadGeneratedStatementData later matches result rows to
 * requested statements only by that uid. LoadGeneratedStatementData rebuilds request.Statements
 * with one copy per result row, filled with financial center name, partner id, escaped XML and a
 * base64 PDF. SetBatchProcessCompleted then reads those rebuilt Statements to mark the matching
 * StatementBatchDetail rows. Limits, flags and credentials come from product parameters and from
 * integration partner XML.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using FrameworkBO.Server.Partner.Statements.ClearGage;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.DB;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using PartnerStatementCredentials = cyviRix.FrameworkBO.Services.Partner.Statements.Models.PartnerStatementCredentials;
using PartnerStatementPerStatementInstanceData = cyviRix.FrameworkBO.Services.Partner.Statements.Models.PartnerStatementPerStatementInstanceData;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Framework;
using BatchProcessLogger = cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger;

namespace FrameworkBO.Server.Partner.Statements
{
    using IClearGageIdLookup = FrameworkBO.Server.Partner.Statements.ClearGage.IClearGageIdLookup;

    /// <summary>
    /// Holds only injected collaborators and no per-request state. Every ObjectContext comes from
    /// the caller, so edits are saved only where SaveChanges is called here, in CreateBatchProcess
    /// and SetBatchProcessCompleted; other writers leave saving to the caller.
    /// </summary>
    public class PartnerStatementRepository : IPartnerStatementRepository
    {
        private readonly IAppServerDbContext appServerDbContext;
        private readonly IPartnerCredentialsIdLookup partnerIdLookup;
        private readonly IClearGageIdLookup clearGageIdLookup;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        private readonly IProductParameterRepository productParameterRepository;
        private readonly StatementBatchProcessCreator statementBatchProcessCreator;

        public PartnerStatementRepository(IAppServerDbContext appServerDbContext,
                                          IPartnerStatementCreationUtil partnerStatementCreationUtil,
                                          StatementBatchProcessCreator statementBatchProcessCreator,
                                          IProductParameterRepository productParameterRepository, 
                                          IPartnerCredentialsIdLookup partnerIdLookup, 
                                          IClearGageIdLookup clearGageIdLookup)
        {
            this.appServerDbContext = appServerDbContext;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
            this.statementBatchProcessCreator = statementBatchProcessCreator;
            this.productParameterRepository = productParameterRepository;
            this.partnerIdLookup = partnerIdLookup;
            this.clearGageIdLookup = clearGageIdLookup;
        }

        /// <summary>
        /// Returns (Guid.Empty, null) when the creator yields no batch, so callers must test the
        /// uid before using it. Otherwise all options are copied onto the batch and committed by
        /// one SaveChanges.
        /// </summary>
        public Tuple<Guid, string> CreateBatchProcess(ObjectContext objectContext,
                                                      string batchParameters,
                                                      string batchNamePrefix,
                                                      bool disableParametersReset = false,
                                                      bool archiveOnCreation = false,
                                                      bool disableAutoStartDetail = false)
        {
            var batch = this.statementBatchProcessCreator.Create(objectContext, true, batchNamePrefix);
            if(batch == null)
            {
                return new Tuple<Guid, string>(Guid.Empty, null);
            }
            batch.Parameters = batchParameters;
            batch.DisableParametersReset = disableParametersReset;
            batch.Archive = archiveOnCreation;
            // AutoStartDetail is only ever forced off; when the flag is false, whatever value the
            // creator set is kept.
            if (disableAutoStartDetail)
            {
                batch.AutoStartDetail = false;
            }            
            objectContext.SaveChanges();

            BatchProcessLogger.Current.Info($"Partner BatchProcess Created Name: {batch.Name} BatchProcessUid: {batch.BatchProcessUid}");

            return new Tuple<Guid, string>(batch.BatchProcessUid, batch.Name);
        }

        public IDBContext GetDbContext()
        {
            return this.appServerDbContext.DBContext;
        }

        public PRMServerContext GetPrmServerContext()
        {
            return this.appServerDbContext.PrmServerContext;
        }

        public List<PartnerStatementCreateResult> GetBatchProcessStatementResults(ObjectContext objectContext, Guid batchProcessUid)
        {
            // Uses its own SqlConnection built from the context's data store rather than the
            // ObjectContext, so the query does not see changes still unsaved in that context.
            using (var conn = new SqlConnection(SqlLib.GetConnectionString(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database)))
            {
                // The join treats a StatementBatchDetail row as sharing its uid with its
                // BatchProcessDetail row, giving one row per generated statement. Dapper maps the
                // columns to PartnerStatementCreateResult by name. Error holds XML that
                // AddGeneratedStatementToReturnResults parses later.
                return conn.Query<PartnerStatementCreateResult>(
                            $@"SELECT bpd.BatchProcessDetailUid, 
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
                                    WHERE bpd.BatchProcessUid = @id", new
                        {
                            id = batchProcessUid
                        }).ToList();
            }
        }

        public List<Guid> GetListOfStatementBatchDetailWithStatements(ObjectContext objectContext, Guid batchProcessUid)
        {
            using (var conn = new SqlConnection(SqlLib.GetConnectionString(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database)))
            {
                // Keeps only detail rows that are selected, have no error and carry statement XML,
                // so these are the statements that were produced successfully.
                return conn.Query<Guid>(
                    $@"SELECT * from StatementBatchDetail sbd
	                                          INNER JOIN BatchProcessDetail bpd on bpd.BatchProcessDetailUid = sbd.StatementBatchDetailUid
	                                          WHERE BatchProcessUid=@batchProcessUid and bpd.Error is null and bpd.Selected = 1 and sbd.StatementXml is not null", new
                        {
                            batchProcessUid
                        }).ToList();
            }
        }

        /// <summary>
        /// Returns an empty list when no uids are given. This guard is needed because the private
        /// overload returns null for an empty list, and the Select below would not accept that.
        /// </summary>
        public List<OnDemandResponsiblePartyInfoDto> GetListOfResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties)
        {
            if (!viewResponsibleParties.Any())
            {
                return new List<OnDemandResponsiblePartyInfoDto>();
            }

            var accoutnResponsiblePartyInfo = this.GetResponsibleParties(objectContext, viewResponsibleParties);

            // Projects the view rows to DTOs holding only uid, external id and name.
            return accoutnResponsiblePartyInfo
                .Select(vrp => new OnDemandResponsiblePartyInfoDto
                {
                    AccountResponsiblePartyUid = vrp.AccountResponsiblePartyUid,
                    ExternalId = vrp.ExternalID,
                    Name = vrp.Name
                }).ToList();
        }

        /// <summary>
        /// Falls back to 50 when the product parameter is missing or has no integer value.
        /// </summary>
        public int GetMaxResponsibleParties()
        {
            var parameter = this.productParameterRepository.ReadByName("PartnerStatements.MaxResponsibleParties");
            if (parameter == null || !parameter.IntValue.HasValue)
            {
                return 50;
            }
            return parameter.IntValue.Value;
        }

        /// <summary>
        /// Treated as false unless the product parameter exists and holds a boolean value.
        /// </summary>
        public bool IsKeepBatchAfterXmlFileCreation()
        {
            var parameter = this.productParameterRepository.ReadByName("PartnerStatements.KeepBatchAfterXmlFileCreation");
            if (parameter == null || !parameter.BoolValue.HasValue)
            {
                return false;
            }
            return parameter.BoolValue.Value;
        }

        /// <summary>
        /// Reads the integration partner row identified by the statement-partner system uid and
        /// deserializes its AdditionalOutboundXML into credentials. Returns null when the row is
        /// missing or the XML is empty, and GetPartnerId then yields no partner id.
        /// </summary>
        public PartnerStatementCredentials GetPartnerCredentials(ObjectContext objectContext)
        {
            var listIntegrationPartnerFactory = new ListIntegrationPartnerFactory(objectContext);
            var integrationPartner = listIntegrationPartnerFactory.FindUnique("IntegrationPartnerUid={0}", SystemGuid.ListIntegrationPartnerPartnerStatementUid);
            if (integrationPartner == null || String.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
            {
                return null;
            }
            return XElementObjectSerializer.FromXmlString<PartnerStatementCredentials>(integrationPartner.AdditionalOutboundXML);
        }

        /// <summary>
        /// Returns the attachment's raw bytes, or null when no attachment has that uid;
        /// GetAttachmentPdf turns that null into an empty string.
        /// </summary>
        public byte[] GetStatementPdf(ObjectContext objectContext, Guid attachmentUid)
        {
            var attachmentFactory = new RawAttachmentFactory(objectContext);
            var attachment = attachmentFactory.FindObject(attachmentUid);
            if (attachment == null)
            {
                return null;
            }
            return attachment.AttachmentContent;
        }

        /// <summary>
        /// Has three outcomes: a Stopped batch returns false with empty errorText, a batch with an
        /// error returns false with that error copied out, and anything else returns true. Stopped
        /// is checked first, so a stopped batch that also has an error still reports empty
        /// errorText. A missing batch throws instead of returning.
        /// </summary>
        public bool IsBatchRunning(ObjectContext objectContext, Guid batchProcessUid, out string errorText)
        {
            errorText = String.Empty;
            using (new ObjectContextUnloadType(objectContext, typeof(BatchProcess)))
            {
                // Like every BatchProcess read in this class, this goes through GetBatchProcess,
                // which calls UnMarkAsLoaded for the BatchProcess type before each lookup.
                var batchProcess = this.GetBatchProcess(objectContext, batchProcessUid);
                if (batchProcess == null)
                {
                    throw new InvalidOperationException($"Unable to find BatchProcess for {batchProcessUid}");
                }
                if (batchProcess.RunMode == BatchProcess.RunModes.Stopped)
                {
                    return false;
                }
                if (!String.IsNullOrEmpty(batchProcess.Error))
                {
                    errorText = batchProcess.Error;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Loads every result row for the batch once and then rebuilds request.Statements from it.
        /// ResponsiblePartyUid must already be set on the requested statements, because rows are
        /// matched by that uid.
        /// </summary>
        public void LoadGeneratedStatementData(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            var results = this.GetBatchProcessStatementResults(objectContext, statementCreationRequest.BatchProcessUid);
            this.UpdatePartnerStatementWithGeneratedStatementData(objectContext, statementCreationRequest, results);
        }

        /// <summary>
        /// When the batch is missing, the error is recorded on the request and nothing is saved.
        /// Otherwise the batch status and the per-row completion flags are committed together by
        /// the one SaveChanges.
        /// </summary>
        public void SetBatchProcessCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            var batchProcess = this.GetBatchProcess(objectContext, statementCreationRequest.BatchProcessUid);
            if (batchProcess == null)
            {
                this.partnerStatementCreationUtil.SetCreationError(statementCreationRequest, $"Unable to set completion status, no BatchProcess {statementCreationRequest.BatchProcessUid}");
                return;
            }
            batchProcess.Status = BatchProcess.Statuss.Completed;
            // Reads request.Statements, so it must run after LoadGeneratedStatementData has filled
            // in their BatchProcessDetailUid values.
            this.SetCompletionStatusOnStatementBatchDetailRows(objectContext, statementCreationRequest);
            objectContext.SaveChanges();
        }

        /// <summary>
        /// Returns without changes when no successful requested statement has an external id. For
        /// example, statements with ids "A", "A" and "B" and parties A→u1 and B→u2 give the first
        /// two u1 and the third u2. The inner loop does not check IsSuccess, so an unsuccessful
        /// statement with a matching id also gets the uid. Statements with no match keep their
        /// previous value.
        /// </summary>
        public void SetResponsiblePartyUids(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            var responsibleParties = this.LoadResponsibleParties(objectContext, statementCreationRequest);
            if (responsibleParties == null)
            {
                return;
            }
            foreach (var responsibleParty in responsibleParties)
            {
                foreach (var statement in statementCreationRequest.RequestedStatements)
                {
                    if (statement.ResponsiblePartyExternalId == responsibleParty.ExternalID)
                    {
                        statement.ResponsiblePartyUid = responsibleParty.AccountResponsiblePartyUid;
                    }
                }
            }
        }

        /// <summary>
        /// Reports false when the batch cannot be found, so a missing batch looks the same as one
        /// with no error.
        /// </summary>
        public bool IsBatchProcessErrorSet(ObjectContext objectContext, Guid batchProcessUid)
        {
            var batchProcess = this.GetBatchProcess(objectContext, batchProcessUid);
            return batchProcess != null && !String.IsNullOrEmpty(batchProcess.Error);
        }

        /// <summary>
        /// The first error wins: an empty message, a missing batch or an error already present each
        /// leave the batch unchanged. Nothing is saved here, so the caller must call SaveChanges.
        /// </summary>
        public void SetBatchProcessErrorIfNotSet(ObjectContext objectContext, Guid batchProcessUid, string error)
        {
            if (String.IsNullOrEmpty(error))
            {
                return;
            }
            BatchProcess batchProcess = this.GetBatchProcess(objectContext, batchProcessUid);
            if (batchProcess == null || !String.IsNullOrEmpty(batchProcess.Error))
            {
                return;
            }
            batchProcess.Error = error;
        }

        public BatchProcess GetBatchProcess(ObjectContext objectContext, Guid batchProcessUid)
        {
            // Every lookup clears the context's loaded mark for BatchProcess before FindObject
            // runs. Callers here check the result for null.
            objectContext.UnMarkAsLoaded(typeof(BatchProcess));
            return new BatchProcessFactory(objectContext).FindObject(batchProcessUid);
        }

        public bool IsHL7PartnerEnabled(ObjectContext objectContext, Guid hl7PartnerUid)
        {
            var hl7PartnerFactory = new HL7PartnerFactory(objectContext);
            // The query already filters on Inactive=0, and the returned object's flag is checked
            // again. A missing or inactive partner gives false.
            var hl7partner = hl7PartnerFactory.FindFirst("HL7PartnerUid = {0} AND Inactive=0", hl7PartnerUid);
            return (hl7partner != null && !hl7partner.Inactive);
        }

        private IEntityObjectList<ViewResponsibleParty> GetResponsibleParties(ObjectContext objectContext, List<string> externalIds)
        {
            if (!externalIds.Any())
            {
                return null;
            }
            var responsiblePartyfetchSpecification = new FetchSpecification(typeof(ViewResponsibleParty));
            var responsiblePartyQualifier = new DynamicQualifier();
            // Builds a single query that ORs an equality condition for every external id, so all
            // parties are fetched in one round trip. Returns null for an empty list instead of
            // running an unfiltered query.
            responsiblePartyQualifier.AppendMultipleOrCondition("ExternalID", DynamicQualifier.ComparisonType.Equal, externalIds.ToArray());
            responsiblePartyfetchSpecification.Qualifier = responsiblePartyQualifier.Qualifer;
            return new ViewResponsiblePartyFactory(objectContext).Find(responsiblePartyfetchSpecification);
        }

        private IEntityObjectList<ViewResponsibleParty> GetResponsibleParties(ObjectContext objectContext, List<Guid> accountResponsiblePartyUids)
        {
            if (!accountResponsiblePartyUids.Any())
            {
                return null;
            }
            var responsiblePartyfetchSpecification = new FetchSpecification(typeof(ViewResponsibleParty));
            var responsiblePartyQualifier = new DynamicQualifier();
            // Same single OR query as the external-id overload, matched on
            // AccountResponsiblePartyUid and using the overload without an explicit comparison
            // type.
            responsiblePartyQualifier.AppendMultipleOrCondition("AccountResponsiblePartyUid", accountResponsiblePartyUids.ToArray());
            responsiblePartyfetchSpecification.Qualifier = responsiblePartyQualifier.Qualifer;
            return new ViewResponsiblePartyFactory(objectContext).Find(responsiblePartyfetchSpecification);
        }

        private IEntityObjectList<ViewResponsibleParty> LoadResponsibleParties(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Only successful statements with a non-empty external id contribute, and Distinct
            // means a repeated id is queried once. When none qualify, the overload returns null
            // and SetResponsiblePartyUids stops early.
            var responsiblePartyExternalIds = statementCreationRequest.RequestedStatements
                                                        .Where(statementDto => statementDto.IsSuccess && !String.IsNullOrEmpty(statementDto.ResponsiblePartyExternalId))
                                                        .Select(statementDto => statementDto.ResponsiblePartyExternalId).Distinct().ToList();
            return this.GetResponsibleParties(objectContext, responsiblePartyExternalIds);
        }

        private void SetCompletionStatusOnStatementBatchDetailRows(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Skips failed statements and statements without a BatchProcessDetailUid. The detail
            // uid is used directly as the StatementBatchDetail uid, because the two tables share
            // uids (see the join above). Rows that cannot be found are skipped without an error.
            foreach (var statement in statementCreationRequest.Statements)
            {
                if (!statement.IsSuccess || (statement.BatchProcessDetailUid == Guid.Empty))
                {
                    continue;
                }
                var statementBatchDetail = GetStatementBatchDetail(objectContext, statement.BatchProcessDetailUid);
                if(statementBatchDetail == null)
                {
                    continue;
                }
                statementBatchDetail.CompletionStatus = StatementBatchDetail.CompletionStatuss.Success;
            }
        }

        private StatementBatchDetail GetStatementBatchDetail(ObjectContext objectContext, Guid statementBatchDetailUid)
        {
            return new StatementBatchDetailFactory(objectContext).FindObject(statementBatchDetailUid);
        }

        /// <summary>
        /// Example: party P1 with two result rows and a failed request for P2 gives Statements =
        /// [copy of P1 for row 1, copy of P1 for row 2, P2]. A request marked with an error by
        /// GetStatementResultsIfAvailableForResponsibleParty appears in the output only if that
        /// marking leaves IsSuccess false, through AddRequestedStatementsWithErrors.
        /// </summary>
        private void UpdatePartnerStatementWithGeneratedStatementData(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest, List<PartnerStatementCreateResult> results)
        {
            // Cache financial center names locally.
            var financialCenterNames = new Dictionary<Guid, string>();
            // The cache lives only for this call, so a later load looks the names up again.
            var statements = new List<PartnerStatementPerStatementInstanceData>();
            foreach (var requestedStatement in statementCreationRequest.RequestedStatements)
            {
                var statementResultsForResponsibleParty = this.GetStatementResultsIfAvailableForResponsibleParty(requestedStatement, results).ToList();
                if (statementResultsForResponsibleParty.Any())
                {
                    this.AddGeneratedStatementToReturnResults(objectContext,
                                                              requestedStatement,
                                                              statementResultsForResponsibleParty,
                                                              financialCenterNames,
                                                              statementCreationRequest.IntegrationPartnerUid,
                                                              statements);
                }
            }
            this.AddRequestedStatementsWithErrors(statements, statementCreationRequest);
            statementCreationRequest.Statements = statements;
        }

        /// <summary>
        /// Requests that have already failed or carry error details return an empty list, so no
        /// copies are made for them.
        /// </summary>
        private IEnumerable<PartnerStatementCreateResult> GetStatementResultsIfAvailableForResponsibleParty(PartnerStatementPerStatementInstanceData statement, List<PartnerStatementCreateResult> results)
        {
            // If there's an error, we're already tagging the Request with the error, and we shouldn't look for the results, as they won't exist.
            if (!statement.IsSuccess || !String.IsNullOrEmpty(statement.ErrorDetails))
            {
                return new List<PartnerStatementCreateResult>();
            }
            // Rows with an empty responsible party uid never match. A statement whose
            // ResponsiblePartyUid was never set therefore always finds nothing and receives the
            // mismatch error below.
            var resultsForResponsibleParty = this.GetBatchProcessStatementResults(results, statement.ResponsiblePartyUid);
            if (!resultsForResponsibleParty.Any())
            {
                this.partnerStatementCreationUtil.SetStatementDtoError(statement, null, $"Internal error - BatchProcessDetail mismatch {statement.ResponsiblePartyUid}");
            }
            return resultsForResponsibleParty;
        }

        private void AddGeneratedStatementToReturnResults(ObjectContext objectContext,
                                                          PartnerStatementPerStatementInstanceData requestedStatement,
                                                          IEnumerable<PartnerStatementCreateResult> statementResultsForResponsibleParty,
                                                          Dictionary<Guid, string> financialCenterNames,
                                                          Guid integrationPartnerUid,
                                                          ICollection<PartnerStatementPerStatementInstanceData> statements)
        {
            // Each result row produces its own copy of the requested statement. One party with
            // statements from two financial centers therefore yields two entries, each with its
            // own center name, partner id, attachment and XML.
            foreach (var result in statementResultsForResponsibleParty)
            {
                var statement = PartnerStatementPerStatementInstanceData.Clone(requestedStatement);
                statement.AttachmentUid = result.AttachmentUid;
                statement.BatchProcessDetailUid = result.BatchProcessDetailUid;
                statement.FinancialCenter = this.GetFinancialCenterName(objectContext, financialCenterNames, result.FinancialCenterUid);
                // The partner id is looked up for every row. On the non-special path,
                // GetPartnerCredentials reads and deserializes the integration partner XML again
                // each time.
                statement.PartnerId = this.GetPartnerId(objectContext, integrationPartnerUid, result.FinancialCenterUid);
                // SecurityElement.Escape replaces <, >, &, " and ' with XML entities, so the
                // statement XML travels as escaped text. Empty XML becomes null.
                statement.Xml = String.IsNullOrEmpty(result.StatementXml) ? null : System.Security.SecurityElement.Escape(result.StatementXml);
                // The copy is added before the error check, so rows whose batch detail failed
                // still appear in the output, carrying the error summary instead of a PDF.
                statements.Add(statement);

                if (!String.IsNullOrEmpty(result.Error))
                {
                    // The Error column holds serialized error XML, and only its Summary reaches
                    // the statement. The PDF is not loaded for these rows.
                    var error = BatchProcessDetailError.FromXml(result.Error);
                    this.partnerStatementCreationUtil.SetStatementDtoError(statement, null, error.Summary);
                }
                else
                {
                    this.GetAttachmentPdf(objectContext, statement);
                }
            }
        }

        /// <summary>
        /// Appends the requested statements with IsSuccess false after the generated ones, in
        /// request order. A request that stayed successful but had no result rows is not added back
        /// here.
        /// </summary>
        private void AddRequestedStatementsWithErrors(List<PartnerStatementPerStatementInstanceData> statements, PartnerStatementCreationRequest statementCreationRequest)
        {
            var requestStatementsWithErrors = new List<PartnerStatementPerStatementInstanceData>();
            foreach (var statement in statementCreationRequest.RequestedStatements)
            {
                if (!statement.IsSuccess)
                {
                    requestStatementsWithErrors.Add(statement);
                }
            }
            statements.AddRange(requestStatementsWithErrors);
        }

        /// <summary>
        /// Guid.Empty returns null without a query. Only found, non-empty names are cached, so a
        /// missing center is queried again for each row that refers to it.
        /// </summary>
        private string GetFinancialCenterName(ObjectContext objectContext, Dictionary<Guid, string> financialCenterNames, Guid financialCenterUid)
        {
            if (financialCenterUid == Guid.Empty)
            {
                return null;
            }
            string cachedName;
            if (financialCenterNames.TryGetValue(financialCenterUid, out cachedName))
            {
                return cachedName;
            }
            var financialCenterFactory = new FinancialCenterFactory(objectContext);
            var financialCenter = financialCenterFactory.FindObject(financialCenterUid);
            if (financialCenter == null || String.IsNullOrEmpty(financialCenter.Name))
            {
                return null;
            }
            financialCenterNames.Add(financialCenterUid, financialCenter.Name);
            return financialCenter.Name;
        }

        private void GetAttachmentPdf(ObjectContext objectContext, PartnerStatementPerStatementInstanceData statement)
        {
            // Unsuccessful statements and statements without an attachment keep their Pdf
            // unchanged. A missing attachment sets Pdf to an empty string, which marks "attachment
            // not found" as different from "no attachment uid".
            if (!statement.IsSuccess || statement.AttachmentUid == Guid.Empty)
            {
                return;
            }
            var pdf = this.GetStatementPdf(objectContext, statement.AttachmentUid);
            statement.Pdf = pdf == null ? "" : Convert.ToBase64String(pdf);
        }

        /// <summary>
        /// Does a linear filter of the rows already loaded for the whole batch, so no extra query
        /// runs for each party.
        /// </summary>
        private List<PartnerStatementCreateResult> GetBatchProcessStatementResults(List<PartnerStatementCreateResult> results, Guid accountResponsiblePartyUid)
        {
            var finalResults = new List<PartnerStatementCreateResult>();
            foreach (var result in results)
            {
                if (result.AccountResponsiblePartyUid == Guid.Empty || (result.AccountResponsiblePartyUid != accountResponsiblePartyUid))
                {
                    continue;
                }
                finalResults.Add(result);
            }
            return finalResults;
        }

        private string GetPartnerId(ObjectContext objectContext, Guid integrationPartnerUid, Guid financialCenterUid)
        {
            // The partner uid chooses which credentials and id lookup to use. The special system
            // partner uses its own credentials and lookup; every other partner uses the
            // statement-partner credentials. Either path yields null when its credentials are not
            // configured.
            if (integrationPartnerUid == SystemGuid.ListIntegrationPartnerClearGageUid)
            {
                return GetClearGageId(objectContext, financialCenterUid);
            }
            var partnerCredentials = this.GetPartnerCredentials(objectContext);
            if (partnerCredentials != null)
            {
                return this.partnerIdLookup.LookupIdByFinancialCenter(partnerCredentials, financialCenterUid);
            }
            return null;
        }

        private string GetClearGageId(ObjectContext objectContext, Guid financialCenterUid)
        {
            // Returns null when that partner's credentials are not configured, so the statement's
            // PartnerId stays null.
            var clearGageCredentials = this.GetClearGageCredentials(objectContext);
            if (clearGageCredentials != null)
            {
                return this.clearGageIdLookup.LookupIdByFinancialCenter(clearGageCredentials, financialCenterUid);
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern as GetPartnerCredentials, but with the other system integration
        /// partner uid and its own credential type. It returns null when the row or its XML is
        /// missing.
        /// </summary>
        public ClearGageCredentials GetClearGageCredentials(ObjectContext objectContext)
        {
            var listIntegrationPartnerFactory = new ListIntegrationPartnerFactory(objectContext);
            var integrationPartner = listIntegrationPartnerFactory.FindUnique("IntegrationPartnerUid={0}", SystemGuid.ListIntegrationPartnerClearGageUid);
            if (integrationPartner == null || String.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
            {
                return null;
            }
            return XElementObjectSerializer.FromXmlString<ClearGageCredentials>(integrationPartner.AdditionalOutboundXML);
        }
    }
}
