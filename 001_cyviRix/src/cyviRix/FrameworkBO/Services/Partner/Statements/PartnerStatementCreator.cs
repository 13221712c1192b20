/*
 * Builds a statement batch from responsible-party external ids. It creates the entries, resolves
 * their uids through the repository, and flags any entries that did not resolve. It then checks
 * the requested count against a limit from the repository, runs the BatchCreator action, and
 * generates summary and details. Failures are recorded on the request and stop later steps, and
 * the same request is returned.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    using Actions;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
    using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
    using Neo.Core;
    using System.Collections.Generic;
    using System.Linq;

    public class PartnerStatementCreator : IPartnerStatementCreator
    {
        private readonly IPartnerStatementActionDispatcher partnerStatementActionDispatcher;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementCreator(
            IPartnerStatementActionDispatcher partnerStatementActionDispatcher,
            IPartnerStatementCreationUtil partnerStatementCreationUtil,
            IPartnerStatementRepository partnerStatementRepository)
        {
            this.partnerStatementActionDispatcher = partnerStatementActionDispatcher;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
            this.partnerStatementRepository = partnerStatementRepository;
        }

        /// <summary>
        /// The order matters: entries must exist before the uids are looked up, and
        /// SetErrorIfNoResponsibleParty depends on those uids. An unresolved entry is flagged but
        /// does not fail the whole request.
        /// </summary>
        public PartnerStatementCreationRequest CreateBatchFromExternalIds(
            ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest,
            IEnumerable<string> responsiblePartyExternalIds)
        {
            BatchProcessLogger.Current.Info($"Partner Statement Creation BEGIN");

            partnerStatementCreationUtil.InitFromRequest(statementCreationRequest, responsiblePartyExternalIds);
            partnerStatementRepository.SetResponsiblePartyUids(objectContext, statementCreationRequest);

            SetErrorIfNoResponsibleParty(statementCreationRequest);

            CreateBatch(objectContext, statementCreationRequest);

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

        public void CreateBatch(
            ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement CreateBatch Requested Count: {statementCreationRequest.RequestedStatements.Count()} Max Count: {statementCreationRequest.MaxResponsibleParties}");

            // Any limit already set on the request is overwritten by the repository value.
            statementCreationRequest.MaxResponsibleParties = partnerStatementRepository.GetMaxResponsibleParties();

            // IsValid reports its result through IsSuccess rather than a return value, so the
            // request has to be checked right after the call.
            IsValid(statementCreationRequest);
            if (!statementCreationRequest.IsSuccess)
            {
                return;
            }

            // BatchCreator is expected to set BatchProcessUid, which the log line and the later
            // steps read.
            partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.BatchCreator, objectContext, statementCreationRequest);
            if (!statementCreationRequest.IsSuccess)
            {
                return;
            }

            BatchProcessLogger.Current.Info($"Partner Statement CreateBatch - Created BatchProcessUid: {statementCreationRequest.BatchProcessUid}");

            GenerateSummaryAndDetails(objectContext, statementCreationRequest);
        }

        private void GenerateSummaryAndDetails(
            ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.GenerateSummaryAndDetails, objectContext, statementCreationRequest);
            if (!statementCreationRequest.IsSuccess)
            {
                return;
            }
        }
        
        private void IsValid(PartnerStatementCreationRequest statementCreationRequest)
        {
            // The count includes entries already flagged as unresolved. For example, three ids
            // with one unknown still count as three against the limit.
            var requestCount = statementCreationRequest.RequestedStatements.Count();
            if (requestCount == 0)
            {
                this.partnerStatementCreationUtil.SetCreationError(
                    statementCreationRequest, "One or more ResponsibleParty ExternalIds are required");
                return;
            }

             // The limit is inclusive: with a maximum of 100, a request for 100 passes and a
             // request for 101 fails.
             if (requestCount > statementCreationRequest.MaxResponsibleParties)
             {
                 this.partnerStatementCreationUtil.SetCreationError(
                     statementCreationRequest, $"Too many ResponsibleParties requested, received count = {requestCount} max allowed = {statementCreationRequest.MaxResponsibleParties}");
             }
        }

        private void SetErrorIfNoResponsibleParty(PartnerStatementCreationRequest statementCreationRequest)
        {
            foreach (var statementDto in statementCreationRequest.RequestedStatements)
            {
                // Entries that are already resolved or already failed are skipped, so an earlier
                // error is never overwritten. Passing a null summary below gives the default
                // no-statement text.
                if (statementDto.ResponsiblePartyUid != System.Guid.Empty ||
                    !statementDto.IsSuccess)
                {
                    continue;
                }

                var errorDetails = $"Unable to locate Responsible party for ExternalId {statementDto.ResponsiblePartyExternalId}";
                partnerStatementCreationUtil.SetStatementDtoError(statementDto, null, errorDetails);
            }
        }
    }
}
