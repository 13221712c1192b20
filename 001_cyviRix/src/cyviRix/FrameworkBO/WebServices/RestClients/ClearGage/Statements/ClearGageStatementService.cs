/*
 * Runs a statement batch as a chain of steps, each fetched from the action factory by a
 * ClearGageStatementActions key and called with the same ObjectContext and creation DTO. The DTO
 * is the shared state: steps read and write it, and its IsSuccess flag decides whether later steps
 * run. Creating a batch goes from the request through responsible party lookup, validation,
 * creation and generation, while completing one goes through attachments, result retrieval and
 * marking complete. Validation problems are recorded on the DTO through the creation util rather
 * than thrown.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    using System;
    using System.Linq;

    using DTO;
    using Neo.Core;
    using Interfaces;
    using Util.BatchProcessing.BatchProcessLogging;

    public class ClearGageStatementService : IClearGageStatementService
    {
        /// <summary>
        /// The factory hands out one step object per ClearGageStatementActions key, and every step
        /// runs through the same PerformAction call on the shared DTO.
        /// </summary>
        private readonly IClearGageStatementActionFactory clearGageStatementActionFactory;
        private readonly IClearGageStatementCreationUtil clearGageStatementCreationUtil;
        private readonly IClearGageStatementRepository clearGageStatementRepository;

        public ClearGageStatementService(
            IClearGageStatementActionFactory clearGageStatementActionFactory,
            IClearGageStatementCreationUtil clearGageStatementCreationUtil,
            IClearGageStatementRepository clearGageStatementRepository )
        {
            this.clearGageStatementActionFactory = clearGageStatementActionFactory;
            this.clearGageStatementCreationUtil = clearGageStatementCreationUtil;
            this.clearGageStatementRepository = clearGageStatementRepository;
        }

        /// <summary>
        /// Starts the DTO as successful so that only a failing step turns it false, runs the steps
        /// in order and returns the DTO whatever the outcome, logging an error line instead of the
        /// info line when it failed.
        /// </summary>
        public ClearGageStatementCreationDto CreateBatchFromExternalIds( ObjectContext objectContext, ClearGateStatementRequest request )
        {
            var statementCreationDto = new ClearGageStatementCreationDto()
            {
                IsSuccess = true
            };

            BatchProcessLogger.Current.Info( $"ClearGage Statement Creation BEGIN" );

            clearGageStatementCreationUtil.InitFromRequest( statementCreationDto, request );
            clearGageStatementRepository.SetResponsiblePartyUids( objectContext, statementCreationDto );
            // Order matters: this step treats any requested statement still holding Guid.Empty
            // after the lookup above as not found.
            SetErrorIfNoResponsibleParty( statementCreationDto );
            CreateBatch( objectContext, statementCreationDto );
            if( statementCreationDto.IsSuccess )
            {
                BatchProcessLogger.Current.Info( $"ClearGage Statement Creation DONE BatchProcessUid: {statementCreationDto.BatchProcessUid}" );
            }
            else
            {
                BatchProcessLogger.Current.Error( $"ClearGage Statement Creation DONE BatchProcessUid: {statementCreationDto.BatchProcessUid} Error: {statementCreationDto.Error}" );
            }

            return statementCreationDto;
        }

        /// <summary>
        /// Stops after validation or after creation whenever IsSuccess is false on the DTO, and
        /// otherwise goes on to generation.
        /// </summary>
        public void CreateBatch( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            BatchProcessLogger.Current.Info( $"ClearGage Statement CreateBatch Requested Count: {statementCreationDto.RequestedStatements.Count()} Max Count: {statementCreationDto.MaxResponsibleParties}" );

            // Loaded before IsValid, since the upper limit check compares the requested count with
            // this value.
            statementCreationDto.MaxResponsibleParties = clearGageStatementRepository.GetMaxResponsibleParties( objectContext );

            IsValid( statementCreationDto );
            if( statementCreationDto.IsSuccess == false )
            {
                return;
            }

            // Creation must succeed before generation; the log below reads BatchProcessUid from
            // the DTO after the create step.
            IClearGageStatementAction creator = clearGageStatementActionFactory.GetInstance( ClearGageStatementActions.Create );
            creator.PerformAction( objectContext, statementCreationDto );
            if( statementCreationDto.IsSuccess == false )
            {
                return;
            }

            BatchProcessLogger.Current.Info( $"ClearGage Statement CreateBatch - Created BatchProcessUid: {statementCreationDto.BatchProcessUid}" );

            Generate( objectContext, statementCreationDto );
        }

        /// <summary>
        /// Runs attachments, then result retrieval, then marking complete, each only if the
        /// previous step left IsSuccess true; the finally block logs the outcome even when a step
        /// throws, and the exception still propagates because nothing catches it.
        /// </summary>
        public void CompleteBatch( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            BatchProcessLogger.Current.Info( $"ClearGage Statement CompleteBatch BEGIN BatchProcessUid: {statementCreationDto.BatchProcessUid}" );
            try
            {
                CreateAttachments( objectContext, statementCreationDto );
                if( statementCreationDto.IsSuccess == false )
                {
                    return;
                }

                RetrieveStatementDataFromBatchProcess( objectContext, statementCreationDto );
                if( statementCreationDto.IsSuccess == false )
                {
                    return;
                }

                MarkBatchProcessAsCompleted( objectContext, statementCreationDto );
            }
            finally
            {
                BatchProcessLogger.Current.Info( $"ClearGage Statement CompleteBatch DONE IsSuccess: {statementCreationDto.IsSuccess} Error: {statementCreationDto.Error}" );
            }
        }

        /// <summary>
        /// This and the three step methods below differ only in the action key they ask the factory
        /// for.
        /// </summary>
        private void Generate( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            IClearGageStatementAction generator = clearGageStatementActionFactory.GetInstance( ClearGageStatementActions.Generate );
            generator.PerformAction( objectContext, statementCreationDto );
        }

        private void CreateAttachments( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            IClearGageStatementAction generator = clearGageStatementActionFactory.GetInstance( ClearGageStatementActions.CreateAttachments );
            generator.PerformAction( objectContext, statementCreationDto );
        }

        private void RetrieveStatementDataFromBatchProcess( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            IClearGageStatementAction retriever = clearGageStatementActionFactory.GetInstance( ClearGageStatementActions.Retrieve );
            retriever.PerformAction( objectContext, statementCreationDto );
        }

        private void MarkBatchProcessAsCompleted( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            IClearGageStatementAction completer = clearGageStatementActionFactory.GetInstance( ClearGageStatementActions.Complete );
            completer.PerformAction( objectContext, statementCreationDto );
        }

        /// <summary>
        /// Records at most one error: with MaxResponsibleParties 100, 0 requested gives the
        /// required error, 101 gives the too many error, and exactly 100 passes because the check
        /// is strictly greater than.
        /// </summary>
        private void IsValid( ClearGageStatementCreationDto statementCreationDto )
        {
            int responsiblePartyCount = statementCreationDto.RequestedStatements.Count();
            if( responsiblePartyCount == 0 )
            {
                clearGageStatementCreationUtil.SetCreationError( statementCreationDto, "One or more ResponsibleParty ExternalIds are required" );
                return;
            }

            if( responsiblePartyCount > statementCreationDto.MaxResponsibleParties )
            {
                string errorDetail = $"Too many ResponsibleParties requested, received count = {responsiblePartyCount} max allowed = {statementCreationDto.MaxResponsibleParties}";
                clearGageStatementCreationUtil.SetCreationError( statementCreationDto, errorDetail );
            }
        }

        /// <summary>
        /// Flags each requested statement whose lookup left Guid.Empty, skipping ones that already
        /// failed so their first error is kept.
        /// </summary>
        private void SetErrorIfNoResponsibleParty( ClearGageStatementCreationDto statementCreationDto )
        {
            foreach( ClearGageStatementDto statement in statementCreationDto.RequestedStatements )
            {
                if( statement.ResponsiblePartyUid != Guid.Empty || statement.IsSuccess == false )
                {
                    continue;
                }

                string errorDetail = $"Unable to locate Responsible party using the ExternalId {statement.ResponsiblePartyExternalId}";
                clearGageStatementCreationUtil.SetStatementDtoError( statement, errorDetail, null );
            }
        }
    }
}
