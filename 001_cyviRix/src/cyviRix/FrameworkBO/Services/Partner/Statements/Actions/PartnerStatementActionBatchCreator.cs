/*
 * Creates the batch process for a partner statement request and writes its uid and name back onto
 * the request. PerformAction asks the creation util for the selectable responsible party uids, and
 * stops with a creation error when there are none. CreateBatchProcess builds a parameter string
 * from those uids, with GetResponsibleParties as the callback that loads party details from the
 * repository. The repository then creates the batch process from those parameters and the
 * request's XmlFileCreation flags. The request is marked successful only when a non-empty uid
 * comes back.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(ClassName = "PartnerStatementActionBatchCreator", InstanceId = "BatchCreator")]
    public class PartnerStatementActionBatchCreator : IPartnerStatementAction
    {
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly IOnDemandStatementParameterCreator onDemandStatementParameterCreator;

        public PartnerStatementActionBatchCreator(IPartnerStatementCreationUtil partnerStatementCreationUtil,
            IPartnerStatementRepository partnerStatementRepository,
            IOnDemandStatementParameterCreator onDemandStatementParameterCreator)
        {
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
            this.partnerStatementRepository = partnerStatementRepository;
            this.onDemandStatementParameterCreator = onDemandStatementParameterCreator;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement Create - begin");

            var responsiblePartyUids = partnerStatementCreationUtil.GetSelectableResponsiblePartyUids(statementCreationRequest);
            // A null list and an empty list are treated alike, so batch creation is never
            // attempted without at least one party.
            if (responsiblePartyUids == null || !responsiblePartyUids.Any())
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "Unable to create the BatchProcess, No selectable responsible parties");
                return;
            }

            CreateBatchProcess(objectContext, statementCreationRequest, responsiblePartyUids);

            BatchProcessLogger.Current.Info("Partner Statement Create - done");
        }

        private void CreateBatchProcess(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest, List<Guid> responsiblePartyUids)
        {
            // The fourth argument is false, and SkipPdfGeneration from the request is passed as
            // the last argument. A null or empty result means no valid party remained, and it
            // stops creation just below.
            var parameters = onDemandStatementParameterCreator.CreateParameters(objectContext, responsiblePartyUids, GetResponsibleParties, false, statementCreationRequest.XmlFileCreation.SkipPdfGeneration);

            if (string.IsNullOrEmpty(parameters))
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "Unable to create the BatchProcess Parameters, no valid responsible parties found");
                return;
            }

            // The name suffix is always "Partner" here, because GetBatchNameSuffix is called with
            // false. The three flags are copied unchanged from XmlFileCreation.
            var (uid, name) = partnerStatementRepository.CreateBatchProcess(objectContext,
                parameters,
                GetBatchNameSuffix(objectContext, false),
                statementCreationRequest.XmlFileCreation.DisableParameterResetOnCompletion,
                statementCreationRequest.XmlFileCreation.ArchiveOnCreation,
                statementCreationRequest.XmlFileCreation.DisableAutoStartDetail);

            // Uid and name are stored even when the uid is Guid.Empty. A failed creation therefore
            // leaves an empty uid on the request, which the deleter and completer actions check
            // before acting.
            statementCreationRequest.BatchProcessUid = uid;
            statementCreationRequest.BatchProcessName = name;
            if (statementCreationRequest.BatchProcessUid != Guid.Empty)
            {
                statementCreationRequest.IsSuccess = true;
                return;
            }

            partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "Unable to create batchProcess");
        }

        /// <summary>
        /// Returns "Partner" when mainAccountOnly is false and "Partner Main Account Only" when it
        /// is true.
        /// </summary>
        private string GetBatchNameSuffix(ObjectContext oc, bool mainAccountOnly)
        {
            if (!mainAccountOnly)
            {
                return "Partner";
            }
            return "Partner Main Account Only";
        }

        /// <summary>
        /// Matches the callback shape the parameter creator takes and forwards the uid list to the
        /// repository.
        /// </summary>
        private List<OnDemandResponsiblePartyInfoDto> GetResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties)
        {
            return partnerStatementRepository.GetListOfResponsibleParties(objectContext, viewResponsibleParties);
        }
    }
}
