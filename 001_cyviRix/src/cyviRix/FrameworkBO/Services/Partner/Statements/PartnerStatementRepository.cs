/*
 * Manages partner statement batch processes: it creates or reuses a batch, checks whether it is
 * still running, turns its stored detail rows into per-statement results, and marks it completed.
 * Entity reads and writes go through the ObjectContext, while the detail result rows are read with
 * Dapper over a separate SQL connection. The methods expect a set order. SetResponsiblePartyUids
 * fills ResponsiblePartyUid on the requested statements. LoadGeneratedStatementData then matches
 * batch rows on that uid and replaces the request's Statements. SetBatchProcessCompleted reads the
 * BatchProcessDetailUid values from those Statements. Partner ids come from credentials XML stored
 * on ListIntegrationPartner rows, and limits come from named product parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;

using cyviRix.Framework.Context;
using cyviRix.Framework.DB;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Utility;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.ClearGage;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using cyviRix.Prm.BusinessObject;


using BatchProcess = cyviRix.Prm.BusinessObject.BatchProcess;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

using Dapper;

using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    /// <summary>
    /// Repository for partner statements. Abstracts details away of batch processing, allowing testing without app server.
    /// Does batch processing synchronously.
    /// </summary>
    public class PartnerStatementRepository : IPartnerStatementRepository
    {
        #region PRIVATE FIELDS

        /// <summary>
        /// Used only to build the PRM server context in CreatePrmServerContext.
        /// </summary>
        private readonly BatchProcessServiceFactory batchProcessServiceFactory;
        /// <summary>
        /// Maps a financial center to a partner id using the partner statement credentials;
        /// GetPartnerId uses it for every integration partner except the
        /// ListIntegrationPartnerClearGageUid one.
        /// </summary>
        private readonly IPartnerCredentialsIdLookup partnerIdLookup;
        /// <summary>
        /// Maps a financial center to a partner id using the credentials read by
        /// GetClearGageCredentials; used only when the integration partner uid matches that system
        /// uid.
        /// </summary>
        private readonly IClearGageIdLookup clearGageIdLookup;
        /// <summary>
        /// Records errors, either on the whole creation request or on a single statement DTO.
        /// </summary>
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        /// <summary>
        /// Supplies the named product parameters that GetMaxResponsibleParties and
        /// IsKeepBatchAfterXmlFileCreation read.
        /// </summary>
        private readonly IProductParameterRepository productParameterRepository;
        /// <summary>
        /// Supplies the batch process in CreateBatchProcess; a null result from it is reported to
        /// the caller as Guid.Empty.
        /// </summary>
        private readonly StatementBatchProcessCreator statementBatchProcessCreator;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PartnerStatementRepository"/> class for testing.
        /// </summary>
        /// <param name="partnerStatementCreationUtil">Partner statement creation util.</param>
        /// <param name="batchProcessServiceFactory">Service factory.</param>
        /// <param name="statementBatchProcessCreator">Creator which make sure we reuse existing Statement BatchProcesses.</param>
        /// <param name="productParameterRepository">Product parameter repository.</param>
        /// <param name="partnerIdLookup">Wrapper for getting partner id, for mock unit tests.</param>
        /// <param name="clearGageIdLookup">ClearGage Id Lookup class.</param>
        public PartnerStatementRepository(IPartnerStatementCreationUtil partnerStatementCreationUtil, BatchProcessServiceFactory batchProcessServiceFactory, StatementBatchProcessCreator statementBatchProcessCreator, IProductParameterRepository productParameterRepository, IPartnerCredentialsIdLookup partnerIdLookup, IClearGageIdLookup clearGageIdLookup)
        {
            // Only stores the dependencies, with no null checks, so a missing dependency fails
            // only when a method that uses it is called.
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
            this.statementBatchProcessCreator = statementBatchProcessCreator;
            this.batchProcessServiceFactory = batchProcessServiceFactory;
            this.productParameterRepository = productParameterRepository;
            this.partnerIdLookup = partnerIdLookup;
            this.clearGageIdLookup = clearGageIdLookup;
        }

        #region IPartnerStatementRepository Implementation

        /// <summary>
        /// Creates new batch process.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="batchParameters">Batch process parameters.</param>
        /// <param name="batchNamePrefix">Prefix to use in batch process name.</param>
        /// <param name="disableParametersReset">Flag indicating whether the parameters of the batch process should not be reset.</param>
        /// <param name="archiveOnCreation">Flag indicating whether the batch process started should be archived after starting.</param>
        /// <param name="disableAutoStartDetail">Flag indicating whether to disable automatically starting batch process.</param>
        /// <returns>Batch process uuid and name.</returns>
        public Tuple<Guid, string> CreateBatchProcess(ObjectContext objectContext, string batchParameters, string batchNamePrefix, bool disableParametersReset = false, bool archiveOnCreation = false, bool disableAutoStartDetail = false)
        {
            // A null batch means none could be created or reused; the caller receives Guid.Empty
            // and a null name and must test for Guid.Empty before using the result.
            var batchProcess = this.statementBatchProcessCreator.Create(objectContext, true, batchNamePrefix);
            if (batchProcess == null)
            {
                return new Tuple<Guid, string>(Guid.Empty, null);
            }

            // All settings are applied in memory first, so the single SaveChanges below persists
            // the batch together with its parameters.
            batchProcess.Parameters = batchParameters;
            batchProcess.DisableParametersReset = disableParametersReset;
            batchProcess.Archive = archiveOnCreation;
            
            // AutoStartDetail is only ever forced to false; when the flag is false, whatever value
            // the creator set is left in place.
            if (disableAutoStartDetail)
            {
                batchProcess.AutoStartDetail = false;                
            }
            
            // The save comes before the log line, so a failing save throws and nothing is logged
            // as created.
            objectContext.SaveChanges(true);
            BatchProcessLogger.Current.Info(string.Format("Partner BatchProcess Created Name: {0} BatchProcessUid: {1}", batchProcess.Name, batchProcess.BatchProcessUid));
            // Item1 is the batch uid and Item2 its name.
            return new Tuple<Guid, string>(batchProcess.BatchProcessUid, batchProcess.Name);
        }

        /// <summary>
        /// Create database context.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <returns></returns>
        public IDBContext CreateDbContext(ObjectContext objectContext)
        {
            // Builds a new DBContext on every call for the same server and database as the object
            // context; nothing is cached here.
            var dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);            
            return dbContext;
        }

        /// <summary>
        /// Create PRM server context.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <returns></returns>
        public PRMServerContext CreatePrmServerContext(ObjectContext objectContext)
        {
            // Delegates entirely to the factory, always passing false as the second argument.
            return this.batchProcessServiceFactory.CreatePrmServerContext(objectContext, false);
        }

        /// <summary>
        /// Get list of statement batch detail results.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="batchProcessUid">Batch processUid.</param>
        /// <returns>List of statement batch detail results.</returns>
        public List<PartnerStatementCreateResult> GetBatchProcessStatementResults(ObjectContext objectContext, Guid batchProcessUid)
        {
            // Opens its own SQL connection to the object context's server and database, so changes
            // still pending in objectContext are not visible to this query.
            var connectionString = SqlLib.GetConnectionString(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database, null);
            using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                // Dapper maps each column to the PartnerStatementCreateResult property of the same
                // name. The join relies on StatementBatchDetail sharing its key with
                // BatchProcessDetail, so each detail row yields one result: Selected and Error
                // come from the batch detail, and the attachment, center, completion status and
                // XML come from the statement detail.
                var  dbResults = connection.Query<PartnerStatementCreateResult>(
                    "SELECT bpd.BatchProcessDetailUid, \r\n" +
                    "                                            sbd.StatementBatchDetailUid, \r\n" +
                    "                                            sbd.AccountResponsiblePartyUid, \r\n" +
                    "                                            sbd.AttachmentUid,\r\n" +
                    "                                            sbd.CompletionStatus,\r\n" +
                    "                                            sbd.FinancialCenterUid,\r\n" +
                    "                                            bpd.Selected,\r\n" +
                    "                                            bpd.Error,\r\n" +
                    "                                            sbd.StatementXml\r\n" +
                    "                                    FROM BatchProcessDetail bpd\r\n" +
                    "                                    INNER JOIN StatementBatchDetail sbd ON sbd.StatementBatchDetailUid = bpd.BatchProcessDetailUid\r\n" +
                    "                                    WHERE bpd.BatchProcessUid = @id",
                    new { id = batchProcessUid });
                // Materialized inside the using block so the returned list stays valid after the
                // connection is disposed.
                return dbResults.ToList();
            }
        }

        /// <summary>
        /// Queries the same joined rows as GetBatchProcessStatementResults, but keeps only those
        /// that are selected, have no error, and have statement XML.
        /// </summary>
        public List<Guid> GetListOfStatementBatchDetailWithStatements(ObjectContext objectContext, Guid batchProcessUid)
        {
            var connectionString = SqlLib.GetConnectionString(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database, null);
            using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                var dbResults = connection.Query<Guid>(

                                            @"SELECT * from StatementBatchDetail sbd
	                                          INNER JOIN BatchProcessDetail bpd on bpd.BatchProcessDetailUid = sbd.StatementBatchDetailUid
	                                          WHERE BatchProcessUid=@batchProcessUid and bpd.Error is null and bpd.Selected = 1 and sbd.StatementXml is not null",
                    new { batchProcessUid = batchProcessUid });
                return dbResults.ToList();
            }
        }

        /// <summary>
        /// Get responsible parties from account responsible party uids.
        /// </summary>
        /// <param name="objectContext">Database context.</param>
        /// <param name="viewResponsibleParties">Account responsible party uids.</param>
        /// <returns>Responsible party entities.</returns>
        public List<OnDemandResponsiblePartyInfoDto> GetListOfResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties)
        {
            // An empty input returns an empty list without a query, which also avoids the null
            // that GetResponsibleParties returns for an empty list.
            if (!viewResponsibleParties.Any())
            {
                return new List<OnDemandResponsiblePartyInfoDto>();
            }

            var viewResponsiblePartyCollection = this.GetResponsibleParties(objectContext, viewResponsibleParties);
            // Each view row becomes one DTO with only the party uid, external id and name copied
            // over.
            return viewResponsiblePartyCollection.Select(vrp =>
                new OnDemandResponsiblePartyInfoDto
                {
                    AccountResponsiblePartyUid = vrp.AccountResponsiblePartyUid,
                    ExternalId = vrp.ExternalID,
                    Name = vrp.Name
                }).ToList();
        }

        /// <summary>
        /// Return max number of partie accounts displayed on statements.
        /// </summary>
        /// <returns></returns>
        public int GetMaxResponsibleParties()
        {
            // Falls back to 50 when the parameter is missing or has no integer value; any stored
            // value, including zero or a negative number, is returned unchanged.
            var productParameter = this.productParameterRepository.ReadByName("PartnerStatements.MaxResponsibleParties");
            if (productParameter == null || !productParameter.IntValue.HasValue)
            {
                return 50;
            }

            return productParameter.IntValue.Value;
        }

        public bool IsKeepBatchAfterXmlFileCreation()
        {
            // Falls back to false when the parameter is missing or has no boolean value.
            var productParameter = this.productParameterRepository.ReadByName("PartnerStatements.KeepBatchAfterXmlFileCreation");
            if (productParameter == null || !productParameter.BoolValue.HasValue)
            {
                return false;
            }

            return productParameter.BoolValue.Value;
        }
        /// <summary>
        /// Get partner credentials.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <returns>PartnerStatementCredentials Uid or null if not found.</returns>
        public PartnerStatementCredentials GetPartnerCredentials(ObjectContext objectContext)
        {
            // The credentials are stored as XML in AdditionalOutboundXML on the
            // ListIntegrationPartner row whose IntegrationPartnerUid is the partner statement
            // system uid.
            var listIntegrationPartnerFactory = new ListIntegrationPartnerFactory(objectContext);
            var listIntegrationPartner = listIntegrationPartnerFactory.FindUnique("IntegrationPartnerUid={0}",
                new object[] { SystemGuid.ListIntegrationPartnerPartnerStatementUid });

            // Returns null when the row is missing or has no XML; deserialization errors are not
            // caught here.
            if (listIntegrationPartner == null || string.IsNullOrEmpty(listIntegrationPartner.AdditionalOutboundXML))
            {
                return null;
            }

            // Nothing is cached, so every call through GetPartnerId reads and deserializes the row
            // again, once per generated statement.
            return Framework.Xml.XElementObjectSerializer.FromXmlString<PartnerStatementCredentials>(listIntegrationPartner.AdditionalOutboundXML);
        }

        /// <summary>
        /// Get statement pdf.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="attachmentUid"></param>
        /// <returns></returns>
        public byte[] GetStatementPdf(ObjectContext objectContext, Guid attachmentUid)
        {
            // Returns null when no attachment has the uid; otherwise it returns the stored content
            // as is.
            var attachmentFactory = new RawAttachmentFactory(objectContext);
            var rawAttachment = attachmentFactory.FindObject(attachmentUid);
            if (rawAttachment == null)
            {
                return null;
            }

            return rawAttachment.AttachmentContent;
        }

        /// <summary>
        /// Check if batch is running.
        /// An invalid operation exception is thrown if BatchProcess is not found.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="batchProcessUid"></param>
        /// <param name="errorText">If batch is stopped (not running) then this is optionally error message.</param>
        /// <returns></returns>
        public bool IsBatchRunning(ObjectContext objectContext, Guid batchProcessUid, out string errorText)
        {
            // Stays empty unless the batch carries an error text.
            errorText = string.Empty;
            // The unload scope around the BatchProcess type is disposed when the block exits,
            // including when the exception below is thrown.
            using (new ObjectContextUnloadType(objectContext, new[] { typeof(BatchProcess) }))
            {
                var statementBatchProcess = this.GetBatchProcess(objectContext, batchProcessUid);
                if (statementBatchProcess == null)
                {
                    throw new InvalidOperationException(string.Format("Unable to find BatchProcess for {0}", batchProcessUid));
                }

                // Stopped is checked before Error, so a stopped batch returns false with an empty
                // errorText even if an error is stored.
                if (statementBatchProcess.RunMode == BatchProcessBase.RunModes.Stopped)
                {
                    return false; // user has stopped this BatchProcess
                }

                if (!string.IsNullOrEmpty(statementBatchProcess.Error))
                {
                    errorText = statementBatchProcess.Error;
                    return false;
                }

                // Running here only means not stopped and no error; Status is not checked, so a
                // batch with Status Completed still returns true.
                return true;
            }
        }

        /// <summary>
        /// Load generated statement data
        ///     attachment
        ///     xml
        /// </summary>
        public void LoadGeneratedStatementData(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Reads every detail row of the batch once, then matches the rows to the requested
            // statements in memory.
            var results = this.GetBatchProcessStatementResults(objectContext, statementCreationRequest.BatchProcessUid);
            UpdatePartnerStatementWithGeneratedStatementData(objectContext, statementCreationRequest, results);
        }

        /// <summary>
        /// Set completed on a BatchProcess.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="statementCreationRequest"></param>
        public void SetBatchProcessCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // When the batch is missing, the failure is recorded on the request and nothing is
            // saved.
            var statementBatchProcess = this.GetBatchProcess(objectContext, statementCreationRequest.BatchProcessUid);
            if (statementBatchProcess == null)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, string.Format("Unable to set completion status, no BatchProcess {0}", statementCreationRequest.BatchProcessUid));
                return;
            }

            // The batch status and the detail completion statuses are changed in memory and
            // persisted together by the one SaveChanges below.
            statementBatchProcess.Status = BatchProcessBase.Statuss.Completed;
            // Uses the Statements list built by LoadGeneratedStatementData, so that method must
            // run first or no detail rows are updated.
            this.SetCompletionStatusOnStatementBatchDetailRows(objectContext, statementCreationRequest);
            objectContext.SaveChanges(true);
        }

        /// <summary>
        /// Attach response based on external ids.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="statementCreationRequest"></param>
        public void SetResponsiblePartyUids(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Null means no successful statement had an external id, so no uid is changed.
            var responsibleParties = this.LoadResponsibleParties(objectContext, statementCreationRequest);
            if (responsibleParties == null)
            {
                return;
            }

            // Every requested statement whose external id equals a party's ExternalID receives
            // that party's uid; the string comparison is ordinal and case-sensitive. If two
            // fetched parties share an ExternalID, the party that comes later in the list wins.
            // Statements with no match keep their existing uid.
            foreach (var responsibleParty in responsibleParties)
            {
                foreach (var requestedStatement in statementCreationRequest.RequestedStatements)
                {
                    if (requestedStatement.ResponsiblePartyExternalId == responsibleParty.ExternalID)
                    {
                        requestedStatement.ResponsiblePartyUid = responsibleParty.AccountResponsiblePartyUid;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if batch process error is set.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="batchProcessUid"></param>
        /// <returns>True if the batch process has an error set, otherwise false (no error or missing).</returns>
        public bool IsBatchProcessErrorSet(ObjectContext objectContext, Guid batchProcessUid)
        {
            // A missing batch counts as having no error.
            var statementBatchProcess = this.GetBatchProcess(objectContext, batchProcessUid);
            return statementBatchProcess != null && !string.IsNullOrEmpty(statementBatchProcess.Error);
        }

        /// <summary>
        /// Def SetBatchProcessError - do not overwrite existing error. 
        /// End def.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="batchProcessUid"></param>
        /// <param name="error"></param>
        public void SetBatchProcessErrorIfNotSet(ObjectContext objectContext, Guid batchProcessUid, string error)
        {
            // A null or empty error is ignored, so this call can never clear an existing error.
            if (string.IsNullOrEmpty(error))
            {
                return;
            }

            var statementBatchProcess = this.GetBatchProcess(objectContext, batchProcessUid);
            // A missing batch, or one that already has an error, is left unchanged, so the first
            // recorded error is kept.
            if (statementBatchProcess == null || !string.IsNullOrEmpty(statementBatchProcess.Error))
            {
                return;
            }

            // Only set in memory; the caller must save the object context for the error to be
            // persisted.
            statementBatchProcess.Error = error;
        }

        /// <summary>
        /// Get batch process instance.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="batchProcessUid"></param>
        /// <returns></returns>
        public BatchProcess GetBatchProcess(ObjectContext objectContext, Guid batchProcessUid)
        {
            // Run on every lookup, before the factory query, and also inside the unload scope used
            // by IsBatchRunning.
            objectContext.UnMarkAsLoaded(typeof(BatchProcess));

            var factory = new BatchProcessFactory(objectContext);
            return factory.FindObject(batchProcessUid);            
        }

        /// <summary>
        /// Returns true if HL7Partner is enabled.
        /// def IsHL7PartnerEnabled
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="hl7PartnerUid"></param>
        /// <returns>True if HL7PartnerUid can be found and is not inactive.</returns>
        public bool IsHL7PartnerEnabled(ObjectContext objectContext, Guid hl7PartnerUid)
        {
            // The query already filters on Inactive=0, and the returned entity's Inactive flag is
            // checked again before returning.
            var hl7Partner = new HL7PartnerFactory(objectContext).FindFirst("HL7PartnerUid = {0} AND Inactive=0", hl7PartnerUid);

            return hl7Partner != null && !hl7Partner.Inactive;
        }

        /// <summary>
        /// Get Responsible Parties with statement external ids.
        /// </summary>
        /// <param name="objectContext">Database context.</param>
        /// <param name="externalIds">Responsible Party external Ids</param>
        private IEntityObjectList<ViewResponsibleParty> GetResponsibleParties(ObjectContext objectContext, List<string> externalIds)
        {
            // An empty list returns null rather than an empty collection, so callers such as
            // SetResponsiblePartyUids must check for null.
            if (!externalIds.Any())
            {
                return null;
            }

            var fetchSpec = new FetchSpecification(typeof(ViewResponsibleParty));
            var qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            // Builds one equality condition per external id, joined with OR, so a single query
            // fetches every party.
            qualifier.AppendMultipleOrCondition("ExternalID", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equal, externalIds.ToArray());
            fetchSpec.Qualifier = qualifier.Qualifer;

            var factory = new ViewResponsiblePartyFactory(objectContext);
            var responsibleParties = factory.Find(fetchSpec);
            return responsibleParties;
        }

        /// <summary>
        /// Get Responsible Parties with account ids ids.
        /// </summary>
        /// <param name="objectContext">Database context.</param>
        /// <param name="accountResponsiblePartyUids">Responsible Party account Ids</param>
        private IEntityObjectList<ViewResponsibleParty> GetResponsibleParties(ObjectContext objectContext, List<Guid> accountResponsiblePartyUids)
        {
            // Same null-on-empty rule as the external id overload.
            if (!accountResponsiblePartyUids.Any())
            {
                return null;
            }

            var fetchSpec = new FetchSpecification(typeof(ViewResponsibleParty));
            var qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            // OR-joined conditions on AccountResponsiblePartyUid, one for each uid passed in.
            qualifier.AppendMultipleOrCondition("AccountResponsiblePartyUid", accountResponsiblePartyUids.ToArray());
            fetchSpec.Qualifier = qualifier.Qualifer;

            var factory = new ViewResponsiblePartyFactory(objectContext);
            var responsibleParties = factory.Find(fetchSpec);
            return responsibleParties;
        }

        private IEntityObjectList<ViewResponsibleParty> LoadResponsibleParties(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Only successful statements with an external id are used, and Distinct removes
            // repeats from the OR condition; for example, A, A, B becomes A, B.
            var responsiblePartyExternalIds = statementCreationRequest
                .RequestedStatements.Where(statementDto => statementDto.IsSuccess && !string.IsNullOrEmpty(statementDto.ResponsiblePartyExternalId))
                .Select(statementDto => statementDto.ResponsiblePartyExternalId)
                .Distinct()
                .ToList();

            var responsibleParties = this.GetResponsibleParties(objectContext, responsiblePartyExternalIds);
            return responsibleParties;
        }

        /// <summary>
        /// Def parameters.completion_status_xml
        /// Sql statement:
        /// UPDATE sbd
        ///SET sbd.CompletionStatus = 5
        ///FROM ParameterXmlSqlDataExists px
        ///INNER JOIN StatementBatchDetail sbd ON px.BatchProcessDetailUID = sbd.StatementBatchDetailUid
        ///WHERE px.BatchProcessUID = @BatchProcessUid
        /// </summary>
        private void SetCompletionStatusOnStatementBatchDetailRows(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Statements that failed or have no BatchProcessDetailUid are skipped, including
            // failed requests appended without a detail row.
            foreach (var statement in statementCreationRequest.Statements)
            {
                if (!statement.IsSuccess || statement.BatchProcessDetailUid == Guid.Empty)
                {
                    continue;
                }

                // Looks up the statement detail by the batch detail uid, which works because the
                // two tables share keys (see the SQL join above); this means one query per
                // statement.
                var statementBatchDetail = GetStatementBatchDetail(objectContext, statement.BatchProcessDetailUid);
                if (statementBatchDetail == null)
                {
                    continue;
                }


                // Changed in memory only; SetBatchProcessCompleted saves it.
                statementBatchDetail.CompletionStatus = StatementBatchDetailBase.CompletionStatuss.Current;
            }
        }

        /// <summary>
        /// Get StatementBatchDetail.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="statementBatchDetailUid"></param>
        /// <returns></returns>
        private StatementBatchDetail GetStatementBatchDetail(ObjectContext objectContext, Guid statementBatchDetailUid)
        {
            var factory = new StatementBatchDetailFactory(objectContext);
            return factory.FindObject(statementBatchDetailUid);
        }

        /// <summary>
        /// Update statement data.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="statementCreationRequest"></param>
        /// <param name="results">Result from reading batch process results from database.</param>
        private void UpdatePartnerStatementWithGeneratedStatementData(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest, List<PartnerStatementCreateResult> results)
        {
            // The name cache lives only for this call but is shared by all requested statements,
            // so each financial center is looked up at most once when it has a name.
            var financialCenterNames = new Dictionary<Guid, string>();
            var statements = new List<PartnerStatementPerStatementInstanceData>();
            foreach (var requestedStatement in statementCreationRequest.RequestedStatements)
            {
                // ToList runs the lookup once; that lookup may also set an error on
                // requestedStatement when no rows match.
                var statementResultsForResponsibleParty = this.GetStatementResultsIfAvailableForResponsibleParty(requestedStatement, results).ToList();
                if (statementResultsForResponsibleParty.Any())
                {
                    AddGeneratedStatementToReturnResults(objectContext, requestedStatement, statementResultsForResponsibleParty, financialCenterNames, statementCreationRequest.IntegrationPartnerUid, statements);
                }
            }

            // empty or no statements => add errors from requests
            AddRequestedStatementsWithErrors(statements, statementCreationRequest);
            // Replaces any earlier Statements list: generated results come first, followed by the
            // failed requested statements.
            statementCreationRequest.Statements = statements;
        }

        private IEnumerable<PartnerStatementCreateResult> GetStatementResultsIfAvailableForResponsibleParty(PartnerStatementPerStatementInstanceData statement, List<PartnerStatementCreateResult> results)
        {
            // Requests that already failed, or that carry error details, contribute no results.
            if (!statement.IsSuccess || !string.IsNullOrEmpty(statement.ErrorDetails))
            {
                return new List<PartnerStatementCreateResult>(); // no results
            }

            // Matches on ResponsiblePartyUid, which SetResponsiblePartyUids must already have
            // filled in.
            var statementResultsForResponsibleParty = GetBatchProcessStatementResults(results, statement.ResponsiblePartyUid);
            if (!statementResultsForResponsibleParty.Any())
            {
                // A successful request with no matching row is marked as an internal error; an
                // empty list is returned, so no generated entry is added for it.
                this.partnerStatementCreationUtil.SetStatementDtoError(statement, null, string.Format("Internal error - BatchProcessDetail mismatch {0}", statement.ResponsiblePartyUid));
            }

            return statementResultsForResponsibleParty;
        }

        /// <summary>
        /// Add generated statement to return results list.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="requestedStatement">Requested statement (only contains requested statement input).</param>
        /// <param name="statementResultsForResponsibleParty">List of returned statements. Generally one.</param>
        /// <param name="financialCenterNames"></param>
        /// <param name="integrationPartnerUid"></param>
        /// <param name="statements">Results list.</param>
        private void AddGeneratedStatementToReturnResults(ObjectContext objectContext, PartnerStatementPerStatementInstanceData requestedStatement, IEnumerable<PartnerStatementCreateResult> statementResultsForResponsibleParty, Dictionary<Guid, string> financialCenterNames, Guid integrationPartnerUid, ICollection<PartnerStatementPerStatementInstanceData> statements)
        {
            // Each matching detail row produces its own entry; two matching rows give two entries
            // built from the same request.
            foreach (var statementResult in statementResultsForResponsibleParty)
            {
                // Results are built from a clone, not from the requested statement object itself,
                // so the attachment, detail uid, center and XML set below go on the returned
                // entry.
                var returnStatement = PartnerStatementPerStatementInstanceData.Clone(requestedStatement);

                returnStatement.AttachmentUid = statementResult.AttachmentUid;
                returnStatement.BatchProcessDetailUid = statementResult.BatchProcessDetailUid;
                // Served from the per-call name cache when possible.
                returnStatement.FinancialCenter = this.GetFinancialCenterName(objectContext, financialCenterNames, statementResult.FinancialCenterUid);
                // The partner id is chosen by integration partner uid and financial center; see
                // GetPartnerId.
                returnStatement.PartnerId = this.GetPartnerId(objectContext, integrationPartnerUid, statementResult.FinancialCenterUid);
                // SecurityElement.Escape replaces <, >, &, " and ' with XML entities, so the
                // statement XML is carried as text. For example, <a> becomes &lt;a&gt;. An empty
                // XML value becomes null.
                returnStatement.Xml = string.IsNullOrEmpty(statementResult.StatementXml) ? null : SecurityElement.Escape(statementResult.StatementXml);

                // The entry is added before the error and PDF handling, which then modify the same
                // object already in the list.
                statements.Add(returnStatement);

                if (!string.IsNullOrEmpty(statementResult.Error))
                {
                    // The Error column holds XML that is parsed into BatchProcessDetailError; only
                    // its Summary is reported, and no PDF is loaded for rows with an error.
                    var error = BatchProcessDetailError.FromXml(statementResult.Error);
                    this.partnerStatementCreationUtil.SetStatementDtoError(returnStatement, null, error.Summary);
                }
                else
                {
                    this.GetAttachmentPdf(objectContext, returnStatement);
                }
            }
        }

        /// <summary>
        /// Add requested statements with errors to results.
        /// </summary>
        /// <param name="statements"></param>
        /// <param name="statementCreationRequest"></param>
        private void AddRequestedStatementsWithErrors(List<PartnerStatementPerStatementInstanceData> statements, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Failed requests are appended as is, without cloning, and keep their existing error
            // data.
            var errors = new List<PartnerStatementPerStatementInstanceData>();
            foreach (var requestedStatement in statementCreationRequest.RequestedStatements)
            {
                if (!requestedStatement.IsSuccess)
                {
                    errors.Add(requestedStatement);
                }
            }

            statements.AddRange(errors);
        }

        /// <summary>
        /// Get financial center name.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="financialCenterNames">Financial center names.</param>
        /// <param name="financialCenterUid"></param>
        /// <returns></returns>
        private string GetFinancialCenterName(ObjectContext objectContext, Dictionary<Guid, string> financialCenterNames, Guid financialCenterUid)
        {
            // An empty center uid returns null without a lookup.
            if (financialCenterUid == Guid.Empty)
            {
                return null;
            }

            string financialCenterName;
            // Cache hit; no database lookup is needed.
            if (financialCenterNames.TryGetValue(financialCenterUid, out financialCenterName))
            {
                return financialCenterName;
            }

            var factory = new FinancialCenterFactory(objectContext);
            var financialCenter = factory.FindObject(financialCenterUid);
            // A missing center or one without a name returns null and is not cached, so later rows
            // for that center look it up again.
            if (financialCenter == null || string.IsNullOrEmpty(financialCenter.Name))
            {
                return null;
            }

            financialCenterNames.Add(financialCenterUid, financialCenter.Name);
            return financialCenter.Name;
        }

        /// <summary>
        /// Fill pdf data.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="statement"></param>
        private void GetAttachmentPdf(ObjectContext objectContext, PartnerStatementPerStatementInstanceData statement)
        {
            // Failed statements and those without an attachment get no PDF; XML-only statements
            // have no attachment uid.
            if (!statement.IsSuccess || statement.AttachmentUid == Guid.Empty)
            {
                return; // error or with XML no pdf
            }

            var pdfData = this.GetStatementPdf(objectContext, statement.AttachmentUid);
            // A missing attachment gives an empty string, not null; otherwise the bytes are Base64
            // encoded, for example bytes 1, 2, 3 become "AQID".
            statement.Pdf = pdfData == null ? "" : Convert.ToBase64String(pdfData);
        }

        /// <summary>
        /// Get statement results for responsible party.
        /// </summary>
        /// <param name="results"></param>
        /// <param name="accountResponsiblePartyUid"></param>
        /// <returns></returns>
        private List<PartnerStatementCreateResult> GetBatchProcessStatementResults(List<PartnerStatementCreateResult> results, Guid accountResponsiblePartyUid)
        {
            var statementResults = new List<PartnerStatementCreateResult>();

            foreach (var result in results)
            {
                // Rows with an empty party uid never match, even when the requested uid is also
                // empty, so an unresolved statement matches nothing.
                if (result.AccountResponsiblePartyUid != Guid.Empty && result.AccountResponsiblePartyUid == accountResponsiblePartyUid)
                {
                    statementResults.Add(result);
                }
            }

            return statementResults;
        }

        /// <summary>
        /// Get partner statement partner id.
        /// def getPartnerId
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="integrationPartnerUid"></param>
        /// <param name="financialCenterUid"></param>
        /// <returns></returns>
        private string GetPartnerId(ObjectContext objectContext, Guid integrationPartnerUid, Guid financialCenterUid)
        {
            // Only the ListIntegrationPartnerClearGageUid partner uses its own credentials; every
            // other integration partner uid falls back to the partner statement credentials.
            if (integrationPartnerUid == SystemGuid.ListIntegrationPartnerClearGageUid)
            {
                return this.GetClearGageId(objectContext, financialCenterUid);

            }

            // Credentials are read again on every call; without them the partner id is null.
            var partnerStatements = this.GetPartnerCredentials(objectContext);
            if (partnerStatements != null)
            {
                return this.partnerIdLookup.LookupIdByFinancialCenter(partnerStatements, financialCenterUid);
            }

            return null;
        }


        private string GetClearGageId(ObjectContext objectContext, Guid financialCenterUid)
        {
            // Returns null when no credentials are stored; otherwise the lookup maps the financial
            // center to an id.
            var clearGageCredentials = GetClearGageCredentials(objectContext);
            if (clearGageCredentials != null)
            {
                return this.clearGageIdLookup.LookupIdByFinancialCenter(clearGageCredentials, financialCenterUid);
            }
            return null;
        }

        public ClearGageCredentials GetClearGageCredentials(ObjectContext objectContext)
        {
            // Same pattern as GetPartnerCredentials, but for the row with the
            // ListIntegrationPartnerClearGageUid system uid; it returns null when the row or its
            // XML is missing.
            var listIntegrationPartnerFactory = new ListIntegrationPartnerFactory(objectContext);
            var listIntegrationPartner = listIntegrationPartnerFactory.FindUnique("IntegrationPartnerUid={0}",
                new object[] { SystemGuid.ListIntegrationPartnerClearGageUid });

            if (listIntegrationPartner == null || string.IsNullOrEmpty(listIntegrationPartner.AdditionalOutboundXML))
            {
                return null;
            }

            return Framework.Xml.XElementObjectSerializer.FromXmlString<ClearGageCredentials>(listIntegrationPartner.AdditionalOutboundXML);
        }


        #endregion
    }
}
