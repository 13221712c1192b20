using System;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Reporting;
using cyviRix.Framework.Exceptions;

namespace FrameworkBO.Util.Financials.DepositProcessing
{
    /// <summary>
    /// This service task can be used to create a deposit and add it to an batch for secured operations
    /// </summary>
    public class DepositProcessorServiceTask : ISyncTask
    {
        public object Start(IDBContext dbContext, params object[] parameters)
        {
            // Here the parameters are rebuilt from the positional array, so only the fields that
            // ToParameters carries are set. The audit entry is written because no parent log is
            // passed.
            return ProcessCreditCardTransaction(dbContext,
                new DepositProcessorParameters(parameters)).ToReturnObject();
        }

        /// <summary>
        /// Top Level entry method for this task (note not used when started directly as a service task)
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="parameters">
        /// Parameters:
        ///  0  -Account Responsible Person
        ///  1  -Payment Type
        ///  2  -Suggested Batch 
        ///  3   -Credit Card Default Batch Person
        ///  4  -Amount
        ///  5  -Reference Number
        ///  6  -Appointment            
        ///  7  -Notes
        ///  8  -Test Mode (if true does not pass any actual values)
        /// </param>
        /// <returns></returns>
        public DepositProcessorResult ProcessCreditCardTransaction(IDBContext dbContext,
            DepositProcessorParameters depositProcessorParameters, WorkflowLog parentWorkFlowLog = null, ARBatch suggestedDepositBatch = null)
        {
            //perform setup, workflow logging and make testCall
            const string LOG_NAME = "DepositProcessorServiceTask.processCreditCardTransaction";
            // With no parent log, this call owns a top-level log, which the finally block writes
            // as an audit record. With a parent, entries are only appended to the caller's log.
            WorkflowLog ldmPaymentWorkflowLog = (parentWorkFlowLog == null)
                ? WorkflowLog.Create(LOG_NAME, 2)
                : WorkflowLog.Create(LOG_NAME, parentWorkFlowLog);
            try
            {
                depositProcessorParameters.WriteToWorkflowLog(ldmPaymentWorkflowLog);
                DepositProcessorResult returnValue = new DepositProcessorResult();
                // Test mode returns before any context is opened, so nothing is saved. The result
                // is a failure carrying the test-mode message.
                if (depositProcessorParameters.TestMode)
                {
                    ldmPaymentWorkflowLog.Add("Processor In Test Mode: Exiting", true);
                    returnValue.SetTestModeErrorMessage();
                    return returnValue;
                }

                try
                {
                    using (ObjectContext objectContext = dbContext.GetObjectContext("DepositProcessor.ProcessCreditCardTransaction", true))
                    {

                        ldmPaymentWorkflowLog.Add("Creating Deposit", true);
                        // The deposit, its batch and the ledger sync all share this one object
                        // context, so a single SaveChanges persists them together.
                        Deposit d = new DepositFactory(objectContext).CreateObject();

                        d.ResponsiblePartyUid = depositProcessorParameters.AccountResponsiblePartyUid;
                        d.WhoPaidInsuranceCarrierUid = depositProcessorParameters.CorporationUid;
                        d.ReferenceNumber = depositProcessorParameters.ReferenceNumber;
                        d.AppointmentUid = depositProcessorParameters.AppointmentUid;
                        d.Comment = depositProcessorParameters.Notes;
                        d.Amount = depositProcessorParameters.Amount;
                        d.DepositDate = new NeoDate(DateTime.Today);
                        d.PaymentTypeUid = depositProcessorParameters.PaymentTypeUid;
                        d.TargetFinancialCenterUid = depositProcessorParameters.FinancialCenterUid;
                        // Guid.Empty means no macro, so the deposit's existing value is left
                        // untouched instead of being overwritten with Empty.
                        if (depositProcessorParameters.DepositMacroUid != Guid.Empty)
                            d.DepositMacroUid = depositProcessorParameters.DepositMacroUid;

                        // A batch object from the caller bypasses the lookup and its open-state
                        // check.
                        d.ARBatch = suggestedDepositBatch == null ? 
                            getArBatch(objectContext, depositProcessorParameters.SuggestedArBatchUid, depositProcessorParameters.CreditCardDefaultBatchUserUid,
                            ldmPaymentWorkflowLog) : suggestedDepositBatch;
                        if(d.ARBatch != null)
                            ldmPaymentWorkflowLog.Add(String.Format("Set Batch Deposit {0}",d.ARBatch.Name),true);
                        
                        // This must run before the ledger sync and the save, so that an
                        // appointment not found in this context is moved to
                        // ReplicationAppointmentUid before anything is persisted.
                        modifyDepositForSiteServerSaveIfNeeded(d);

                        AR_Ledger.SyncPayment(d, false);
                        objectContext.SaveChanges();
                        ldmPaymentWorkflowLog.Add("Saved Deposit", true);

                        // This runs after the save so the sibling context can read the stored row.
                        writeNewDepositToWorkflow(objectContext, d.DepositUid, ldmPaymentWorkflowLog);
                        returnValue.Success = true;
                        returnValue.DepositUid = d.DepositUid;
                    }

                    
                }
                catch (Exception ex)
                {
                    returnValue.Success = false;
                    returnValue.DepositUid = Guid.Empty;
                    returnValue.ErrorMessage = ex.Message;
                }

                returnValue.WriteToWorkflowLog(ldmPaymentWorkflowLog);

                return returnValue;
            }
            finally
            {
                // The audit record is written whether the call succeeded or failed, including in
                // test mode.
                if (parentWorkFlowLog == null)
                {
                    WorkflowAuditWriteArgs args = new WorkflowAuditWriteArgs
                    {
                        WorkflowDescription = "Created Deposit " + depositProcessorParameters.ReferenceNumber,
                        WorkflowLog = ldmPaymentWorkflowLog
                    };
                    cyviRix.Prm.BusinessObject.AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(dbContext, args);
                }
                else
                {
                    ldmPaymentWorkflowLog.Add("Created Deposit " + depositProcessorParameters.ReferenceNumber,
                                              true);
                }
            }            
        }

        /// <summary>
        /// There are two paths to matching appointments.
        /// When a payment/deposit is created from the insurance path, we can immediately determine the appointment 
        /// either through the transaction id or web fetch context.
        /// If the transaction was initiated within denatator that path is sometimes not available.  In this case we store the 
        /// appointment on a separate field (Replication Appointment Uid).  This field can later be used to connect payments and appointments
        /// after the replication has happened.
        /// 
        /// The other thing this code does is if it can't tie to an appointment that is on this site we need to just null out the appointment so
        /// we don't try to send it to the server that we don't have in replication.
        /// </summary>
        /// <param name="deposit"></param>
        private void modifyDepositForSiteServerSaveIfNeeded(Deposit deposit)
        {
            if (deposit.AppointmentUid == Guid.Empty)
                return;

            // The lookup runs only in the deposit's own context. If the appointment is not found
            // there, its Uid is moved to the replication field and the direct link is cleared.
            Appointment appointment = new AppointmentFactory(deposit.Context).FindObject(deposit.AppointmentUid);
            if (appointment == null)
            {
                deposit.ReplicationAppointmentUid = deposit.AppointmentUid;
                deposit.AppointmentUid = Guid.Empty;
            }
        }

        /// <summary>
        /// Adds a new log entry for troubleshooting info about the new deposit
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="depositUid"></param>
        /// <param name="workflowLog"> </param>
        private void writeNewDepositToWorkflow(ObjectContext objectContext, Guid depositUid, WorkflowLog workflowLog)
        {
            WorkflowLog l = WorkflowLog.Create("New Deposit Details", workflowLog);
            // A separate sibling context reloads the deposit, so the log reflects what was saved
            // rather than the in-memory object.
            using (ObjectContext siblingContext = objectContext.CreateSiblingContext())
            {
                Deposit d = new DepositFactory(siblingContext).FindObject(depositUid);
                if (d != null)
                {
                    d.WriteToWorkflowLog(l);
                }
                else
                {
                    l.Add(string.Format("No New Deposit Found: {0}", depositUid), true);
                }
            }
           

        }

        /// <summary>
        /// Gets the target batch to add the deposit to
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="suggestedArBatchUid"></param>
        /// <param name="creditCardDefaultBatchUserUid"></param>
        /// <param name="workflowLog"> </param>
        /// <returns></returns>
        private ARBatch getArBatch(ObjectContext objectContext, Guid suggestedArBatchUid, 
            Guid creditCardDefaultBatchUserUid, WorkflowLog workflowLog)
        {
            WorkflowLog w = WorkflowLog.Create("Get Batch", workflowLog);
            // The suggested batch is used only when it exists and is Open. Otherwise control falls
            // through to the user-based batch.
            if(suggestedArBatchUid!= Guid.Empty)
            {
                ARBatch suggestedBatch = new ARBatchFactory(objectContext).FindObject(suggestedArBatchUid);
                if (suggestedBatch != null && suggestedBatch.ARBatchState == ARBatchStateEnum.Open)
                {
                    w.Add(string.Format("Using Suggested Batch: {0}", suggestedArBatchUid), true);
                    return suggestedBatch;
                }
            }
            w.Add("Suggested Batch Not Defined", true);

            // Guid.Empty or an unknown or inactive person falls back to the system batch user.
            UserPRM creditCardDefaultBatchUser = new UserPRMFactory(objectContext).FindFirst("PersonUid={0}", creditCardDefaultBatchUserUid);
            if (creditCardDefaultBatchUser == null || creditCardDefaultBatchUser.Inactive)
            {
                creditCardDefaultBatchUser = getSystemBatchUser(objectContext, w);                
            }
            bool newBatchCreated;
            // GetValidARBatch may create a new batch. The newBatchCreated flag it returns is not
            // used.
            ARBatch arBatch = ARBatch.GetValidARBatch(creditCardDefaultBatchUser.PersonUid, 
                                                      objectContext,  
                                                      null, out newBatchCreated, true, w);

            return arBatch;
        }

        /// <summary>
        /// Gets the system level user to assign to the batch
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="workflowLog"> </param>
        /// <returns></returns>
        private UserPRM getSystemBatchUser(ObjectContext objectContext, WorkflowLog workflowLog)
        {
            WorkflowLog w = WorkflowLog.Create("Get System Batch User", workflowLog);
            UserPRM creditCardDefaultBatchUser = null;
            PracticeSettings practiceSettings = PracticeSettings.GetPracticeSettings(objectContext, false);
            // The configured owner is tried first, then the first user with Inactive false. If
            // neither is found, this throws, and the caller turns that into a failed result.
            Guid defaultBatchUserUid = practiceSettings.DefaultSystemARBatchOwnerUid;

            creditCardDefaultBatchUser = new UserPRMFactory(objectContext).FindObject(defaultBatchUserUid);
            if (creditCardDefaultBatchUser == null)
            {
                creditCardDefaultBatchUser = new UserPRMFactory(objectContext).FindFirst("Inactive={0}", false);
                if (creditCardDefaultBatchUser != null)
                {
                    // The user picked here is an active one, and the Uid logged is the configured
                    // owner that was not found.
                    w.Add(string.Format("System Batch Owner Not Defined, Using First Inactive User In System: {0}",
                                        defaultBatchUserUid), true);
                }
            }
            if (creditCardDefaultBatchUser == null)
            {
                throw new DeveloperException("Must Define A Batch User");                
            }
            return creditCardDefaultBatchUser;
        }

        /// <summary>
        /// Not Restricted 
        /// </summary>
        public bool Secured
        {
            get { return false; }
        }
    }
   
}
