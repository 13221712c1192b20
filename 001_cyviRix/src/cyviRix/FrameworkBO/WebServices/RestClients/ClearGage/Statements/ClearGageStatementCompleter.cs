/*
 * Runs the completion step of a ClearGage statement run by asking the repository to mark the DTO's
 * batch process as completed. It acts only when the DTO is still successful and holds a batch uid.
 */
using System;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;
using FrameworkBO.BatchProcessHandlers;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    [InstanceType(ClassName = nameof(ClearGageStatementGenerator), InstanceId = nameof(ClearGageStatementActions.Complete))]
    public class ClearGageStatementCompleter : IClearGageStatementAction
    {
        private readonly IClearGageStatementRepository clearGageStatementRepository;

        public ClearGageStatementCompleter(ClearGageStatementRepository clearGageStatementRepository)
        {
            this.clearGageStatementRepository = clearGageStatementRepository;
        }

        public void PerformAction(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
        {
            BatchProcessLogger.Current.Info("ClearGage Statement Complete - begin");

            // Either check failing means an error was recorded on the DTO or no batch exists, so
            // the batch is left uncompleted and no done entry is logged.
            if(!statementCreationDto.IsSuccess || statementCreationDto.BatchProcessUid == Guid.Empty)
                return;

            clearGageStatementRepository.SetBatchProcessCompleted(objectContext, statementCreationDto);

            BatchProcessLogger.Current.Info("ClearGage Statement Complete - done");
        }
    }
}
