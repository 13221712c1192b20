/*
 * Sends a partner statement batch's generated statements to the electronic partner. It first asks
 * the repository which batch process detail rows carry statements, and if there are none it logs
 * an error and stops. Otherwise it submits the batch and those detail Uids through
 * IStatementBatchActions. Any failed result or caught exception is logged and passed to
 * SetBatchProcessErrorIfNotSet instead of being thrown.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using Neo.Core;
using System.Linq;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(InstanceId = "SendToPartner", ClassName = "PartnerStatementActionSendToPartner")]
    public class PartnerStatementActionSendToPartner : IPartnerStatementAction 
    {
        private readonly IStatementBatchActions statementBatchActions;
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementActionSendToPartner(IPartnerStatementRepository partnerStatementRepository, IStatementBatchActions statementBatchActions)
        {
            this.statementBatchActions = statementBatchActions;
            this.partnerStatementRepository = partnerStatementRepository;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement Send To Partner - begin");
            // Only detail rows that have statements are submitted, and this list also decides
            // whether anything is sent at all.
            var batchProcessDetailUids = partnerStatementRepository.GetListOfStatementBatchDetailWithStatements(
                objectContext, statementCreationRequest.BatchProcessUid);

            // Empty list: an error is logged, but no batch process error is set and the closing
            // done message is not logged.
            if (batchProcessDetailUids.Any() == false)
            {
                BatchProcessLogger.Current.Error(
                    string.Format("Send To Partner FAILED BatchProcessUid %{0} No BatchProcessDetail Rows",
                        statementCreationRequest.BatchProcessUid));
                return;
            }

            var dbContext = this.partnerStatementRepository.CreateDbContext(objectContext);
            try
            {
                var actionResult = statementBatchActions.SubmitToElectronicPayer(
                                        statementCreationRequest.BatchProcessUid, batchProcessDetailUids,
                                        SystemGuid.MillenniaElectronicStatementsHL7PartnerMessageUid, false);
                // A failed result does not throw; its ResultMessage is logged and passed to
                // SetBatchProcessErrorIfNotSet together with the batch Uid.
                if (!actionResult.IsSuccess)
                {
                    string message = string.Format("Send To Partner FAILED BatchProcessUid %{0} {1}",
                        statementCreationRequest.BatchProcessUid, actionResult.ResultMessage);
                    BatchProcessLogger.Current.Error(message);
                    partnerStatementRepository.SetBatchProcessErrorIfNotSet(objectContext, statementCreationRequest.BatchProcessUid, message);
                }
            }
            catch (System.InvalidOperationException invalidOperationException)
            {
                // InvalidOperationException is caught before the general handler and reported as
                // send not enabled; the saved error does not include the exception's own message
                // text.
                var message = string.Format("Send To Partner Not Enabled BatchProcessUid %{0}", 
                    statementCreationRequest.BatchProcessUid);
                BatchProcessLogger.Current.Error(message, invalidOperationException);
                partnerStatementRepository.SetBatchProcessErrorIfNotSet(objectContext, statementCreationRequest.BatchProcessUid, message);
            }
            catch (System.Exception exception)
            {
                // Any other exception has its Message appended to the saved error; neither handler
                // rethrows, so handled failures still reach the done log.
                var message = string.Format("Sending of XML File To Partner FAILED BatchProcessUid %{0} ", statementCreationRequest.BatchProcessUid) + exception.Message;
                BatchProcessLogger.Current.Error(message, exception);
                partnerStatementRepository.SetBatchProcessErrorIfNotSet(objectContext, statementCreationRequest.BatchProcessUid, message);
            }

            // Logged after success and after handled failures alike; exceptions from the detail
            // lookup or CreateDbContext happen before the try and are not caught here.
            BatchProcessLogger.Current.Info("Partner Statement Send To Partner - done");
        }
    }
}
