/*
 * Builds a statement batch from external ids. The util turns the ids into request entries, the
 * repository resolves each to a responsible party uid, and entries that did not resolve are marked
 * as failed. CreateBatch then validates the count and asks the dispatcher to create the batch and
 * then its summary and details. The request object carries all state, and IsSuccess is checked
 * between dispatcher actions so that a failure stops later steps. Entry-level failures marked here
 * leave the request's own IsSuccess untouched.
 */
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using FrameworkBO.Server.Partner.Statements.Actions;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements
{
    public class PartnerStatementCreator : IPartnerStatementCreator
    {
        private readonly IPartnerStatementActionDispatcher partnerStatementActionDispatcher;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementCreator(IPartnerStatementActionDispatcher partnerStatementActionDispatcher,
            IPartnerStatementCreationUtil partnerStatementCreationUtil,
            IPartnerStatementRepository partnerStatementRepository)
        {
            this.partnerStatementActionDispatcher = partnerStatementActionDispatcher;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
            this.partnerStatementRepository = partnerStatementRepository;
        }

        public PartnerStatementCreationRequest CreateBatchFromExternalIds(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest,
            IEnumerable<string> responsiblePartyExternalIds)
        {
            BatchProcessLogger.Current.Info("Partner Statement Creation BEGIN");

            // Must run before the uid lookup, since it replaces RequestedStatements with one fresh
            // entry per distinct external id.
            partnerStatementCreationUtil.InitFromRequest(statementCreationRequest, responsiblePartyExternalIds);

            partnerStatementRepository.SetResponsiblePartyUids(objectContext, statementCreationRequest);

            // Runs after the lookup so that any entry the repository left at Guid.Empty is flagged
            // with an error naming its external id.
            SetErrorIfNoResponsibleParty(statementCreationRequest);

            CreateBatch(objectContext, statementCreationRequest);

            // The outcome is logged either way, at Error level when the request failed so the
            // error text appears in the batch log.
            if (statementCreationRequest.IsSuccess)
            {
                BatchProcessLogger.Current.Info($"Partner Statement Creation DONE BatchProcessUid: {statementCreationRequest.BatchProcessUid}");
            }
            else
            {
                BatchProcessLogger.Current.Error($"Partner Statement Creation DONE BatchProcessUid: {statementCreationRequest.BatchProcessUid} Error: {statementCreationRequest.Error}");
            }

            return statementCreationRequest;
        }

        public void CreateBatch(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement CreateBatch Requested Count: {statementCreationRequest.RequestedStatements.Count()} Max Count: {statementCreationRequest.MaxResponsibleParties}");

            // The limit is read from the repository on each call and stored on the request before
            // IsValid compares against it.
            statementCreationRequest.MaxResponsibleParties = partnerStatementRepository.GetMaxResponsibleParties();
            IsValid(statementCreationRequest);

            if (!statementCreationRequest.IsSuccess)
            {
                return;
            }

            // The dispatcher action reports failure through the request's IsSuccess rather than a
            // return value, hence the check that follows.
            partnerStatementActionDispatcher.Perform(PartnerStatementActions.BatchCreator, objectContext, statementCreationRequest);

            if (!statementCreationRequest.IsSuccess)
            {
                return;
            }

            BatchProcessLogger.Current.Info($"Partner Statement CreateBatch - Created BatchProcessUid: {statementCreationRequest.BatchProcessUid}");

            GenerateSummaryAndDetails(objectContext, statementCreationRequest);
        }

        private void GenerateSummaryAndDetails(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(PartnerStatementActions.GenerateSummaryAndDetails, objectContext, statementCreationRequest);
        }

        private void IsValid(PartnerStatementCreationRequest statementCreationRequest)
        {
            // The count includes entries already marked failed in the lookup, so they still count
            // toward the limit. With a limit of 100, 150 ids fail here even if 60 of them were
            // unknown.
            var requestedStatementsCount = statementCreationRequest.RequestedStatements.Count();
            if (requestedStatementsCount == 0)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "One or more ResponsibleParty ExternalIds are required");
            }
            else if (requestedStatementsCount > statementCreationRequest.MaxResponsibleParties)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest,
                    $"Too many ResponsibleParties requested, received count = {requestedStatementsCount} max allowed = {statementCreationRequest.MaxResponsibleParties}");
            }
        }

        private void SetErrorIfNoResponsibleParty(PartnerStatementCreationRequest statementCreationRequest)
        {
            foreach (var statementDto in statementCreationRequest.RequestedStatements)
            {
                // The IsSuccess test skips entries already marked failed, so their first error is
                // kept.
                if ((statementDto.ResponsiblePartyUid == System.Guid.Empty)
                    && (statementDto.IsSuccess))
                {
                    var errorDetails = "Unable to locate Responsible party for ExternalId " + statementDto.ResponsiblePartyExternalId;
                    partnerStatementCreationUtil.SetStatementDtoError(statementDto, null, errorDetails);
                }
            }
        }
    }
}
