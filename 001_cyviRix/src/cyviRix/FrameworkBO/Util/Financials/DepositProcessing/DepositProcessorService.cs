/*
 * Creates and saves a Deposit from a CreateDepositDto and records each step in nested WorkflowLog
 * entries. CreateDeposit picks an AR batch: the caller's batch, else an open suggested batch, else
 * a batch for a default or system user. It then copies the DTO fields, moves an appointment link
 * that cannot be loaded into ReplicationAppointmentUid, syncs the AR ledger and saves. Any
 * exception in that sequence is logged and returned as a failed CommandResult. After a successful
 * save it builds a credit card transaction history row for the deposit and returns the new
 * deposit's Guid.
 */
using AppService.Frameworks.Validation;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Interfaces.Financials.DepositProcessing;
using cyviRix.FrameworkBO.Models.Financials.DepositProcessing;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;

namespace cyviRix.FrameworkBO.Util.Financials.DepositProcessing
{
    public class DepositProcessorService : IDepositProcessorService
    {
        /// <summary>
        /// Create a New Deposit
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="createDepositDto"></param>
        /// <param name="parentWorkflowLog"></param>
        /// <param name="suggestedDepositBatch"></param>
        /// <returns></returns>
        public CommandResult<Guid> CreateDeposit(ObjectContext objectContext, 
                                                 CreateDepositDto createDepositDto, 
                                                 WorkflowLog parentWorkflowLog = null,
                                                 ARBatch suggestedDepositBatch = null)
        {
            // The log is nested under the caller's log when one is given; otherwise a new root log
            // is created at LoggingLevels.Error.
            var workflowLog = parentWorkflowLog != null ? WorkflowLog.Create("DepositProcessorService.CreateDeposit", parentWorkflowLog) :
                                                          WorkflowLog.Create("DepositProcessorService.CreateDeposit", LoggingLevels.Error);
            //Report for CreateDepositDto
            WriteCreateDepositDtoToWorkflowLog(createDepositDto, workflowLog);
            workflowLog.Add("Creating Deposit", true);
                        
            // Created before the try so that its DepositUid, assigned here from Guid.NewGuid, is
            // still in scope for the result logging and the history row after the block.
            Deposit newDeposit = objectContext.CreateObject<Deposit>(Guid.NewGuid());

            // Everything from batch selection through SaveChanges and the read-back log is guarded
            // here. That includes the DeveloperException GetSystemBatchUser throws when no user
            // can own a batch. Each exception becomes a Failure that carries only the exception
            // message.
            try
            {
                //Deposit Batch
                #region Batch
                newDeposit.ARBatch = suggestedDepositBatch ?? GetARBatch(objectContext, createDepositDto.SuggestedARBatchUid, 
                                                                         createDepositDto.CreditCardDefaultBatchUserUid, workflowLog);

                // A null batch would throw on this Name access, and the catch below would report
                // it as a failure.
                workflowLog.Add($"Set Batch Deposit {newDeposit.ARBatch.Name}", true);
                #endregion Batch

                newDeposit.ResponsiblePartyUid = createDepositDto.AccountResponsiblePartyUid;
                newDeposit.WhoPaidInsuranceCarrierUid = createDepositDto.WhoPaidInsuranceCarrierUid;

                newDeposit.ReferenceNumber = createDepositDto.ReferenceNumber;
                newDeposit.AppointmentUid = createDepositDto.AppointmentUid;
                newDeposit.Comment = createDepositDto.Comment;
                newDeposit.Amount = createDepositDto.Amount;
                // DepositDate is the server's local time at creation. The DTO's own DepositDate is
                // only logged and is later used as the history row's transaction time.
                newDeposit.DepositDate = System.DateTime.Now;
                newDeposit.PaymentTypeUid = createDepositDto.PaymentTypeUid;
                newDeposit.TargetFinancialCenterUid = createDepositDto.TargetFinancialCenterUid;

                // Add DepositMacroUid to the Deposit
                newDeposit.DepositMacroUid = createDepositDto.DepositMacroUid;

                // Runs before the ledger sync and the save, so the stored deposit already has its
                // appointment link adjusted.
                ModifyDepositForSiteServerSaveIfNeeded(objectContext, newDeposit);

                // Called before SaveChanges, so any changes it makes in this context are saved
                // together with the deposit.
                AR_Ledger.SyncPayment(newDeposit, false);

                objectContext.SaveChanges();
                workflowLog.Add("Saved Deposit", true);

                // Logged after the save because it re-reads the deposit by its Guid.
                WriteNewDepositToWorkflowLog(objectContext, newDeposit.DepositUid, workflowLog);
            }
            catch (Exception e)
            {
                WriteResultToWorkflowLog(false, Guid.Empty, e.Message, workflowLog);
                return CommandResult.Failure<Guid>(e.Message);
            }
            // The success entry is written before the history row is built, so it does not reflect
            // the outcome of that step.
            WriteResultToWorkflowLog(true, newDeposit.DepositUid, string.Empty, workflowLog);
            
            if (newDeposit.DepositUid != Guid.Empty)
            {
                // A ReferenceNumber that is not a plain integer leaves txId at 0: "10452" gives
                // 10452, while null or "CHK-10452" gives 0.
                int.TryParse(createDepositDto.ReferenceNumber, out int txId);
                // Recorded as a full, one-time HostPayment: isPartial is false and both the
                // authorized and paid amounts are the DTO's Amount. A missing EasyPay merchant
                // parameter becomes the text "No MerchId".
                InsertDralanoCreditCardTransactionHistory(objectContext, createDepositDto.AccountResponsiblePartyUid,
                    txId, createDepositDto.DepositDate, false, createDepositDto.Amount, 
                    createDepositDto.Amount, "One Time",
                    ListProductParameter.GetParameterValue<string>(objectContext, "EasyPay WebWidgetMerchId") ?? "No MerchId",
                    newDeposit.DepositUid, CreditCardTransactionHistory.SourceOfPayments.HostPayment, workflowLog);

            }

            // Success is returned regardless of the bool the history insert returns.
            return CommandResult.Success<Guid>(newDeposit.DepositUid);
        }

        /// <summary>
        /// To Insert crdit card transection into table CreditCardTransactionHistory
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="accountResponsiblePartyUid"></param>
        /// <param name="txId"></param>
        /// <param name="txDateTime"></param>
        /// <param name="isPartial"></param>
        /// <param name="partialAuthAmount"></param>
        /// <param name="paymentAmount"></param>
        /// <param name="consentType"></param>
        /// <param name="merchId"></param>
        /// <param name="depositUid"></param>
        /// <param name="sourceOfPayment"></param>
        /// <returns></returns>
        private bool InsertDralanoCreditCardTransactionHistory(
                ObjectContext objectContext,
                Guid accountResponsiblePartyUid,
                int txId,
                System.DateTime txDateTime,
                bool isPartial,
                decimal partialAuthAmount,
                decimal paymentAmount,
                string consentType,
                string merchId,
                Guid depositUid,
                CreditCardTransactionHistory.SourceOfPayments sourceOfPayment, 
                WorkflowLog parentWorkFlowLog = null)
        {
            // Stays false unless every assignment below completes; exceptions are swallowed and
            // reported only through this flag and the log.
            bool isSuccess = false;
            WorkflowLog workFlowLog = WorkflowLog.Create("InsertDralanoCreditCardTransactionHistory", parentWorkFlowLog);
            try
            {
                // The row is created in the caller's objectContext, and this method only fills its
                // fields.
                var creditCardTranctionHistory = objectContext.CreateObject<CreditCardTransactionHistory>();
                creditCardTranctionHistory.AccountResponsiblePartyUid = accountResponsiblePartyUid;

                creditCardTranctionHistory.TxID = txId;
                creditCardTranctionHistory.TxDateTime = txDateTime;
                creditCardTranctionHistory.PaymentAmount = paymentAmount;

                creditCardTranctionHistory.ConsentType = consentType;
                creditCardTranctionHistory.MerchID = merchId; 

                creditCardTranctionHistory.DepositUid = depositUid; 
                creditCardTranctionHistory.SourceOfPayment = sourceOfPayment;

                creditCardTranctionHistory.IsPartialApproval = isPartial;
                // partialAuthAmount is stored as the authorized response amount; CreateDeposit
                // passes the full payment amount for it.
                creditCardTranctionHistory.ResponseAuthorizedAmount = partialAuthAmount;
                isSuccess = true;
                workFlowLog.Add("CreditCardTransactionHistory row created successfully.", true);
            }
            catch (Exception ex)
            {
                workFlowLog.Add($"Exception Message : {ex.Message}", true);
                if (ex.InnerException != null)
                { 
                    Exception inner = ex.InnerException;
                    // Walks the whole InnerException chain so that every nested message gets its
                    // own log line, outermost first.
                    while (inner != null)
                    {
                        workFlowLog.Add($"Inner Exception Message : {inner.Message}", true);
                        inner = inner.InnerException;
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Get ARBatch from user or suggestedARBatchUid
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="suggestedARBatchUid"></param>
        /// <param name="creditCardDefaultBatchUserUid"></param>
        /// <param name="baseWorkflowLog"></param>
        /// <returns></returns>
        private static ARBatch GetARBatch(ObjectContext objectContext,
                                          Guid suggestedARBatchUid,
                                          Guid creditCardDefaultBatchUserUid,
                                          WorkflowLog baseWorkflowLog)
        {
            WorkflowLog workflowLog = WorkflowLog.Create("Get Batch", baseWorkflowLog);
            ARBatch batch;
            UserPRM batchUser;
            bool deleteUserBatch;

            // A suggested batch is used only when the Guid is non-empty, the batch loads and its
            // state is Open. A closed or missing batch falls through to the user-based lookup.
            if (suggestedARBatchUid != Guid.Empty)
            {
                batch = objectContext.GetObject<ARBatch>(suggestedARBatchUid);

                if (batch != null && batch.ARBatchState == ARBatchStateEnum.Open)
                {
                    workflowLog.Add($"Using suggested Batch: {suggestedARBatchUid}", true);
                    return batch;
                }
            }

            // Logged on every fallthrough, including when a suggested batch existed but was not
            // open.
            workflowLog.Add("Suggested Batch Not Defined", true);

            UserPRMFactory userFactory = new UserPRMFactory(objectContext);
            // creditCardDefaultBatchUserUid is matched against the user's PersonUid.
            batchUser = userFactory.FindFirst("PersonUid = {0}", creditCardDefaultBatchUserUid);

            // A missing or inactive default user is replaced by the system batch user, whose
            // PersonUid then owns the batch.
            if(batchUser == null || batchUser.Inactive)
                batchUser = GetSystemBatchUser(objectContext, workflowLog);
            
            // Creates a new ARBatch for the PRM user if one doesn't exsit
            return ARBatch.GetValidARBatch(batchUser.PersonUid, objectContext, null, out deleteUserBatch, true, workflowLog);
        }

        private static UserPRM GetSystemBatchUser(ObjectContext objectContext, WorkflowLog baseWorkflowLog)
        {
            WorkflowLog workflowLog = WorkflowLog.Create("Get System Batch User", baseWorkflowLog);
            // The practice settings name the default system batch owner. When that user cannot be
            // loaded, the first user whose Inactive is false is used instead.
            PracticeSettings practiceSettings = PracticeSettings.GetPracticeSettings(objectContext);
            UserPRM systemBatchUser = objectContext.GetObject<UserPRM>(practiceSettings.DefaultSystemARBatchOwnerUid);

            if(systemBatchUser == null)
            {
                UserPRMFactory userFactory = new UserPRMFactory(objectContext);
                systemBatchUser = userFactory.FindFirst("Inactive = {0}", false);

                if (systemBatchUser != null)
                {
                    workflowLog.Add($"System Batch Owner Not Defined, Using First Inactive User in System: {practiceSettings.DefaultSystemARBatchOwnerUid}", true);
                }
                else
                {
                    // With no usable user at all this throws; when called from CreateDeposit, the
                    // exception is caught and returned as a failed result.
                    throw new cyviRix.Framework.Exceptions.DeveloperException("System Batch Owner in Practice Settings not found");
                }
            }

            return systemBatchUser;
        }

        /// <summary>
        /// Writes a Message to the WorkflowLog with the details of the CreateDepositDto
        /// </summary>
        /// <param name="createDepositDto"></param>
        /// <param name="baseWorkflowLog"></param>
        private static void WriteCreateDepositDtoToWorkflowLog(CreateDepositDto createDepositDto, WorkflowLog baseWorkflowLog)
        {
            // Each DTO field gets its own entry under a "CreateDepositDto" child log, and
            // DepositDate is written as a short date only.
            WorkflowLog workflowLog = cyviRix.Framework.Reporting.WorkflowLog.Create("CreateDepositDto", baseWorkflowLog);
            workflowLog.Add($"Account Responsible Party Uid: {createDepositDto.AccountResponsiblePartyUid}", true);
            workflowLog.Add($"WhoPaidInsuranceCarrierUid: {createDepositDto.WhoPaidInsuranceCarrierUid}", true);
            workflowLog.Add($"ReferenceNumber: {createDepositDto.ReferenceNumber}", true);
            workflowLog.Add($"AppointmentUid: {createDepositDto.AppointmentUid}", true);
            workflowLog.Add($"Comment: {createDepositDto.Comment}", true);
            workflowLog.Add($"Amount: {createDepositDto.Amount}", true);
            workflowLog.Add($"DepositDate: {createDepositDto.DepositDate.ToShortDateString()}", true);
            workflowLog.Add($"PaymentTypeUid: {createDepositDto.PaymentTypeUid}", true);
            workflowLog.Add($"TargetFinancialCenterUid: {createDepositDto.TargetFinancialCenterUid}", true);
            workflowLog.Add($"DepositMacroUid: {createDepositDto.DepositMacroUid}", true);
        }

        /// <summary>
        ///  There is a disassociation between Apparoval replication Deposit relation ship is dependent on the opretation perfromed 
        ///  on the site server. As we do not have an api Dependency on partial auth operation, we will move Appointment UId into 
        ///  ReplicationAppointmentUid and AppointmentUid we will set as EMPTYGUID
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="deposit"></param>
        private static void ModifyDepositForSiteServerSaveIfNeeded(ObjectContext objectContext, Deposit deposit)
        {
            // An empty AppointmentUid is left alone, and so is one that loads as an Appointment;
            // only an id the context cannot load is moved.
            if (deposit.AppointmentUid == Guid.Empty)
            {
                return;
            }
            Appointment appointment = objectContext.GetObject<Appointment>(deposit.AppointmentUid);
            if (appointment != null)
            {
                return;
            }
            // Example: an AppointmentUid A with no loadable Appointment ends as
            // ReplicationAppointmentUid A and AppointmentUid Guid.Empty.
            deposit.ReplicationAppointmentUid = deposit.AppointmentUid;
            deposit.AppointmentUid = Guid.Empty;
        }

        /// <summary>
        /// Writes a Verbose Message to the WorkflowLog of a newly created Deposit for the Given Deposit Id
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="depositUid">The Guid of the New Updated Deposit</param>
        /// <param name="baseWorkflowLog"></param>
        private static void WriteNewDepositToWorkflowLog(ObjectContext objectContext, Guid depositUid, WorkflowLog baseWorkflowLog)
        {
            WorkflowLog workflowLog = cyviRix.Framework.Reporting.WorkflowLog.Create("New Deposit Details", baseWorkflowLog);

            // The read goes through a separate sibling context, which is disposed at the end of
            // this block. The logged details therefore come from a fresh lookup by depositUid, not
            // from the in-memory newDeposit.
            using (ObjectContext siblingContext = objectContext.CreateSiblingContext())
            {
                Deposit createdDeposit = new DepositFactory(siblingContext).FindObject(depositUid);
                // A deposit the sibling context cannot find is logged as missing rather than
                // treated as an error.
                if (createdDeposit != null)
                {
                    createdDeposit.WriteToWorkflowLog(workflowLog);
                }
                else
                {
                    workflowLog.Add($"No New Deposit Found: {depositUid}", true);
                }
            }
        }

        /// <summary>
        /// Writes a Message to the WorkflowLog with the results of the createDeposit call
        /// </summary>
        /// <param name="createdDeposit"></param>
        /// <param name="depositUid"></param>
        /// <param name="errorMessage"></param>
        /// <param name="baseWorkflowLog"></param>
        private static void WriteResultToWorkflowLog(bool createdDeposit, Guid depositUid, string errorMessage, WorkflowLog baseWorkflowLog)
        {
            // On failure the caller passes Guid.Empty and the exception message; on success it
            // passes the new Guid and an empty message.
            WorkflowLog workflowLog = WorkflowLog.Create("CreateDeposit Result", baseWorkflowLog);
            workflowLog.Add($"Success: {createdDeposit}", true);
            workflowLog.Add($"DepositUid: {depositUid}", true);
            workflowLog.Add($"Error Message: {errorMessage}", true);
        }
    }
}
