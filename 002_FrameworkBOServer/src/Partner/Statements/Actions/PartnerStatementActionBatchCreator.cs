/*
 * Creates the batch process behind a partner statement request. PerformAction gets the selectable
 * responsible party uids and, if there are none, records a creation error and stops. Otherwise
 * CreateBatchProcess builds the batch parameters, asks the repository to create the batch and
 * writes the returned uid and name back onto the request. All outcomes are reported only through
 * the request object: IsSuccess is set when a non-empty uid comes back, and SetCreationError is
 * called in every other case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Services.Users;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using Neo.Core;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
    [InstanceTypeAttribute(ClassName = "PartnerStatementActionBatchCreator", InstanceId = "BatchCreator")]
    public class PartnerStatementActionBatchCreator : IPartnerStatementAction
    {
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        private readonly IPartnerStatementRepository   partnerStatementRepository;
        private readonly IOnDemandStatementParameterCreator onDemandStatementParameterCreator;

        public PartnerStatementActionBatchCreator(IPartnerStatementCreationUtil partnerStatementCreationUtil, IPartnerStatementRepository partnerStatementRepository, IOnDemandStatementParameterCreator onDemandStatementParameterCreator)
        {
            this.partnerStatementCreationUtil     = partnerStatementCreationUtil;
            this.partnerStatementRepository       = partnerStatementRepository;
            this.onDemandStatementParameterCreator = onDemandStatementParameterCreator;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement Create - begin");

            /*  Get the list of Selectable Responsible Party Uids from View IDs specified in the Request */
            var selectableResponsibleParties = partnerStatementCreationUtil.GetSelectableResponsiblePartyUids(statementCreationRequest);

            // A null list and an empty list are treated alike: the request records an error and no
            // batch is created.
            if (selectableResponsibleParties == null ||selectableResponsibleParties.Any() == false)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "Unable to create the BatchProcess, No selectable responsible parties");
                return;
            }

            /* Create the Batch Process, Parameter and Process Queue */
            CreateBatchProcess(objectContext, statementCreationRequest, selectableResponsibleParties);

            BatchProcessLogger.Current.Info($"Partner Statement Create - done");
        }
        
        private void CreateBatchProcess(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest, List<Guid> responsiblePartyUids)
        {
            // GetResponsibleParties is passed as a callback so the parameter creator can load
            // party details through the repository; the literal false and SkipPdfGeneration are
            // forwarded as given.
            var parameters = onDemandStatementParameterCreator.CreateParameters(objectContext, responsiblePartyUids, GetResponsibleParties, false, statementCreationRequest.XmlFileCreation.SkipPdfGeneration);
            // Null or empty parameters mean no valid responsible party was found; the request gets
            // an error and IsSuccess is left untouched.
            if (string.IsNullOrEmpty(parameters))
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "Unable to create the BatchProcess Parameters, no valid responsible parties found");
                return;
            }

            // The three XmlFileCreation flags are forwarded unchanged to the repository together
            // with the name suffix.
            var (batchProcessUid, batchProcessName) = partnerStatementRepository.CreateBatchProcess(objectContext, parameters, 
                GetBatchNameSuffix(objectContext, false),
                statementCreationRequest.XmlFileCreation.DisableParameterResetOnCompletion,
                statementCreationRequest.XmlFileCreation.ArchiveOnCreation,
                statementCreationRequest.XmlFileCreation.DisableAutoStartDetail
            );
            // Uid and name are stored on the request even when the uid is empty, so later steps
            // can inspect them.
            statementCreationRequest.BatchProcessUid  = batchProcessUid;
            statementCreationRequest.BatchProcessName = batchProcessName;

            // Guid.Empty from the repository signals failure; any other uid marks the request
            // successful and skips the error below.
            if (statementCreationRequest.BatchProcessUid != Guid.Empty)
            {
                statementCreationRequest.IsSuccess = true;
                return;
            }

            partnerStatementCreationUtil.SetCreationError(statementCreationRequest, "Unable to create batchProcess");
        }

        /// <summary>
        /// Returns "Partner Main Account Only" when mainAccountOnly is true and "Partner"
        /// otherwise; CreateBatchProcess passes false, so its batches get "Partner". The context
        /// argument is not read.
        /// </summary>
        private string GetBatchNameSuffix(ObjectContext oc, bool mainAccountOnly)
        {
            if (mainAccountOnly)
            {
                return "Partner Main Account Only";
            }

            return "Partner";
        }


        /// <summary>
        /// Matches the callback shape CreateParameters expects and delegates directly to the
        /// repository.
        /// </summary>
        private List<OnDemandResponsiblePartyInfoDto> GetResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties)
        {
            return partnerStatementRepository.GetListOfResponsibleParties(objectContext, viewResponsibleParties);
        }
    }
}
