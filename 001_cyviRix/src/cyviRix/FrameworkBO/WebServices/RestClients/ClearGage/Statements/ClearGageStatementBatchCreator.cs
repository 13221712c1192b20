/*
 * Runs the create step of a ClearGage statement run. It gathers the distinct selectable
 * responsible-party uids from the requested statements, turns them into on-demand statement
 * parameters, and asks the repository to create a batch process from them. The new batch uid and
 * name are written onto the DTO. Each failure point records an error on the DTO through the
 * creation util and stops. Only a non-empty batch uid sets IsSuccess to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;
using FrameworkBO.BatchProcessHandlers;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    [InstanceType(ClassName = nameof(ClearGageStatementBatchCreator),
        InstanceId = nameof(ClearGageStatementActions.Create))]
    public class ClearGageStatementBatchCreator : IClearGageStatementAction
    {
        private readonly IClearGageStatementCreationUtil clearGageStatementCreationUtil;
        private readonly IClearGageStatementRepository clearGageStatementRepository;
        private readonly IOnDemandStatementParameterCreator onDemandStatementParameterCreator;

        public ClearGageStatementBatchCreator(IClearGageStatementCreationUtil clearGageStatementCreationUtil,
            IClearGageStatementRepository clearGageStatementRepository,
            IOnDemandStatementParameterCreator onDemandStatementParameterCreator)
        {
            this.clearGageStatementCreationUtil = clearGageStatementCreationUtil;
            this.clearGageStatementRepository = clearGageStatementRepository;
            this.onDemandStatementParameterCreator = onDemandStatementParameterCreator;
        }

        public void PerformAction(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
        {
            BatchProcessLogger.Current.Info("ClearGage Statement Create - begin");

            List<Guid> responsiblePartyUids = clearGageStatementCreationUtil.GetSelectableResponsiblePartyUids(statementCreationDto);
            // A null or empty list means no requested statement passed IsSelectable, so no batch
            // is attempted.
            if (responsiblePartyUids == null || responsiblePartyUids.Any() == false)
            {
                clearGageStatementCreationUtil.SetCreationError(statementCreationDto, "Unable to create the BatchProcess, No selectable responsible parties");
                return;
            }

            CreateBatchProcess(objectContext, statementCreationDto, responsiblePartyUids);

            BatchProcessLogger.Current.Info("ClearGage Statement Create - done");
        }

        private void CreateBatchProcess(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto, List<Guid> responsiblePartyUids)
        {
            // The parameter creator is handed GetResponsibleParties as a callback to load party
            // details; an empty result means none of the uids yielded a usable responsible party.
            string parameters = onDemandStatementParameterCreator.CreateParameters(objectContext, responsiblePartyUids, GetResponsibleParties, false);
            if (string.IsNullOrEmpty(parameters))
            {
                clearGageStatementCreationUtil.SetCreationError(statementCreationDto,
               "Unable to create the BatchProcess Parameters, no valid responsible parties found");
                return;
            }
            (Guid batchProcessUid, string batchName) = clearGageStatementRepository.CreateBatchProcess(objectContext, parameters, GetBatchNameSuffix(objectContext, false));
            // The uid and name are stored before they are checked, so a failed creation leaves
            // Guid.Empty on the DTO, which the completer treats as nothing to complete.
            statementCreationDto.BatchProcessUid = batchProcessUid;
            statementCreationDto.BatchProcessName = batchName;

            if (statementCreationDto.BatchProcessUid != Guid.Empty)
            {
                statementCreationDto.IsSuccess = true;
                return;
            }

            clearGageStatementCreationUtil.SetCreationError(statementCreationDto,
                "Unable to create batchProcess");
        }

        /// <summary>
        /// The only call passes false, so batch names get the suffix "ClearGage".
        /// </summary>
        private string GetBatchNameSuffix(ObjectContext oc, bool mainAccountOnly)
        {
            if (mainAccountOnly)
            {
                return "ClearGage Main Account Only";
            }
            else
            {
                return "ClearGage";
            }
        }
        /// <summary>
        /// Delegates to the repository; its signature matches the callback shape the parameter
        /// creator expects.
        /// </summary>
        private List<OnDemandResponsiblePartyInfoDto> GetResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties)
        {
            return clearGageStatementRepository.GetListOfResponsibleParties(objectContext, viewResponsibleParties);
        }
    }
}
