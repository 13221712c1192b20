/*
 * Merges a chosen set of superbills into one new superbill per patient and records each step in a
 * nested workflow log. Process is the entry point. ProcessDetail loads every requested superbill
 * with one stored-procedure fetch and groups them by patient. For each patient whose superbills
 * share one account, it clones the first superbill, moves every procedure and its diagnoses onto
 * the clone, marks the source superbills complete and gives the clone the target status. Each
 * patient runs in its own child context; afterwards the shared load context is saved, the new
 * superbills' financials are recomputed in a sibling context, and the audit is written last.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using cyviRix.Framework.Reporting;
using Neo.Core;

using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using cyviRix.Framework.NeoWrapper;
using log4net.Repository.Hierarchy;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Financials;



namespace cyviRix.Framework.Util.MasterClaim
{
    

    /// <summary>
    /// Holds no fields; every method takes its context, log and progress counters as arguments, so
    /// separate runs share no state here.
    /// </summary>
    internal class MasterClaimHelper
    {
        /// <summary>
        /// Progress callback with the number of superbills found, how many have been handled so
        /// far, and a status text. UpdateStatus invokes it without a null check, so callers must
        /// pass a handler.
        /// </summary>
        internal delegate void SetStatusAndPercentHandler(int total, int processed, string message);



        internal static void Process(ObjectContext objectContext,
            IList<Guid> superbillUidList,
            Guid arbatchUid,
            Guid financialCenterUid,
            Guid serviceSiteUid,
            Guid claimingProviderUid,
            Guid renderingProviderUid,
            Guid targetSuperbillStatusUid,
            Guid userUid,
            bool allowAutoUncompleteOfBatches,
            out IList<string> errorMessages,
            out WorkflowLog workflowLogOut,
            SetStatusAndPercentHandler setStatusAndPercent)
        {
            // Both counters are passed by ref to ProcessDetail, so the final End Process status
            // reports the values reached, even after an exception.
            int totalRecords = 0;
            int currentRecordsProcessed = 0;
            errorMessages = new List<string>();


            // Root log: every patient, superbill and procedure log below is created under it, and
            // this same object is both written to the audit and handed back to the caller.
            WorkflowLog workflowLogAll = WorkflowLog.Create("MasterClaimHelper.Process");
            

            UpdateStatus( setStatusAndPercent,
                null,
                workflowLogAll,
                totalRecords, currentRecordsProcessed, "Start Process");
            try
            {
                                             
                // Per-patient failures are caught inside ProcessDetail; only failures outside the
                // patient loop reach the catch below.
                ProcessDetail( objectContext, superbillUidList, arbatchUid, financialCenterUid, serviceSiteUid, claimingProviderUid, renderingProviderUid, targetSuperbillStatusUid, 
                    allowAutoUncompleteOfBatches, errorMessages, setStatusAndPercent, workflowLogAll, ref totalRecords, ref currentRecordsProcessed);


                // Only per-patient failures reach this list; the exception caught below is logged
                // and reported as status but is not added to errorMessages.
                if (errorMessages.Count > 0)
                {
                    UpdateStatus(setStatusAndPercent, 
                        null,
                        workflowLogAll,
                        totalRecords, currentRecordsProcessed, "Sending Error Messages");
                    SendMessageToUserWithFailures(errorMessages, userUid);
                }


            }
            catch (Exception e)
            {
                UpdateStatus(setStatusAndPercent, 
                    null,
                    workflowLogAll,
                    totalRecords, currentRecordsProcessed, string.Format("Exception: {0} {1}", e.Message, e.StackTrace));
            }
            UpdateStatus( setStatusAndPercent, 
                null,
                workflowLogAll,
                totalRecords, currentRecordsProcessed, "End Process");


            // The audit is written in its own sibling context after the try block, so it is
            // attempted whether processing succeeded or threw.
            using (ObjectContext batchWriteContext = objectContext.CreateSiblingContext())
            {
                WriteAudit(batchWriteContext, workflowLogAll);
            }

            // The caller receives the same log object that was just audited.
            workflowLogOut = workflowLogAll;
            

        }


        /// <summary>
        /// Does the per-patient work inside one sibling load context and advances both progress
        /// counters through their ref parameters. A patient whose superbills span more than one
        /// account is skipped with an error message. Any other failure for a patient is caught and
        /// reported, and the loop moves on to the next patient.
        /// </summary>
        private static void ProcessDetail(ObjectContext objectContext, 
            IList<Guid> superbillUidList,
            Guid arbatchUid, 
            Guid financialCenterUid, 
            Guid serviceSiteUid, 
            Guid claimingProviderUid, 
            Guid renderingProviderUid, 
            Guid targetSuperbillStatusUid, 
            bool allowAutoUncompleteOfBatches,
            IList<string> errorMessages, 
            SetStatusAndPercentHandler setStatusAndPercent,
            WorkflowLog wfl,
            ref int totalRecords, 
            ref int currentRecordsProcessed)
        {


            // Collects the uids of the superbills created here; only these are recomputed at the
            // end.
            List<Guid> newSuperbillUidList = new List<Guid> ();

            using (ObjectContext loadObjectContext = objectContext.CreateSiblingContext())
            {

                // Fills the load context with the requested superbills; CreatePatientSuperbillList
                // then groups whatever superbills that context holds.
                PreloadObjectContext(loadObjectContext, superbillUidList, arbatchUid, financialCenterUid, serviceSiteUid, claimingProviderUid, renderingProviderUid, targetSuperbillStatusUid, wfl);


                UpdateStatus(setStatusAndPercent,
                    null,
                    wfl,
                    totalRecords, currentRecordsProcessed, "Create Patient Superbill List");


                
                // One sync-helper instance is attached to every loaded superbill and later passed
                // to the recompute, so all ledger syncing in the run follows the same batch rules.
                MasterClaimSyncHelper ledgerSyncHelper = new MasterClaimSyncHelper(arbatchUid, allowAutoUncompleteOfBatches);


                Dictionary<Guid, List<Superbill>> combinedList = CreatePatientSuperbillList(loadObjectContext, ledgerSyncHelper);

                // The total is summed before any processing so progress has a fixed denominator;
                // for example, groups of 3 and 2 superbills give totalRecords 5.
                foreach (KeyValuePair<Guid, List<Superbill>> superbillGroup in combinedList)
                {
                    totalRecords += superbillGroup.Value.Count;                
                }

                foreach (KeyValuePair<Guid, List<Superbill>> superbillGroup in combinedList)
                {
                    // CreatePatientSuperbillList only creates a group when it adds a superbill to
                    // it, so index 0 exists; the first superbill is the template for the new one.
                    Superbill firstSuperbill = superbillGroup.Value[0];

                    WorkflowLog wflPatient = WorkflowLog.Create(string.Format("Processing Patient: {0}", firstSuperbill.Patient.ToStringName()), wfl);


                    try
                    {
                        // Each patient works in its own child context; if an exception interrupts
                        // the patient, that context's SaveChanges is never reached.
                        using (ObjectContext patientObjectContext = ObjectContextFactory.CreateChildContext(loadObjectContext, string.Empty))
                        {                  

                            // All superbills of a patient must belong to one account, because they
                            // are merged into a single new superbill.
                            if (ValidateForSingleAccount(superbillGroup.Value) == false)
                            {
                                string message = string.Format("Skipping Patient: {0}.  Multiple Accounts Found.", firstSuperbill.Patient.ToStringName());

                                UpdateStatus(setStatusAndPercent,
                                    errorMessages,
                                    wflPatient,
                                    totalRecords, currentRecordsProcessed, message);

                                // Skipped superbills still count as processed, so the percentage
                                // keeps advancing.
                                currentRecordsProcessed += superbillGroup.Value.Count;
                                // continue leaves the using block, so the child context is
                                // disposed without saving.
                                continue;
                            }

                            UpdateStatus(setStatusAndPercent,
                                null,
                                wflPatient,
                                totalRecords, currentRecordsProcessed, string.Format("Processing Patient: {0}.  Passed Single Account Validation", firstSuperbill.Patient.ToStringName()));


                            UpdateStatus(setStatusAndPercent, null, wflPatient, totalRecords, currentRecordsProcessed, string.Format("Creating New Superbill for Patient: {0}.", firstSuperbill.Patient.ToStringName()));


                            // The new superbill is cloned from the first superbill and receives
                            // the run's batch, financial center, service site and provider values.
                            Superbill newPatientSuperbill = CreateNewPatientSuperbill(arbatchUid, financialCenterUid, serviceSiteUid, claimingProviderUid, renderingProviderUid,
                                firstSuperbill, wflPatient, patientObjectContext );

                            // Recorded before the moves, so the uid is in the recompute list even
                            // if a later step for this patient throws.
                            newSuperbillUidList.Add(newPatientSuperbill.SuperbillUid);

                            currentRecordsProcessed += superbillGroup.Value.Count;


                            UpdateStatus(setStatusAndPercent,
                                     null,
                                     wflPatient,
                                        totalRecords, currentRecordsProcessed, string.Format("Created Superbill for Patient: {0} Superbill: {1}.", firstSuperbill.Patient.ToStringName(), newPatientSuperbill.ExternalID));


                            // Moves every procedure from all of this patient's superbills onto the
                            // new superbill and reorders them.
                            ProcessSuperbillsIntoNewPatientSuperbill(superbillGroup, firstSuperbill.PatientUid,
                                wflPatient, 
                                patientObjectContext, 
                                newPatientSuperbill);

                            UpdateStatus(setStatusAndPercent,
                                null,
                                wflPatient,
                                    totalRecords, currentRecordsProcessed, "Setting Target Status on new Superbill");


                            // The target status is set only after all procedures are moved and
                            // reordered; then the child context is saved once for the whole
                            // patient.
                            newPatientSuperbill.SuperbillStatusUid = targetSuperbillStatusUid;
                            patientObjectContext.SaveChanges();
                     
                        }
                    }
                    catch (AR_LedgerBatchCompleteOrClosedException ex)
                    { 
                        // A complete or closed batch is reported by name and added to the error
                        // list; the loop goes on with the next patient.
                        string message = string.Format("One or more batches are complete or closed, unable to process ({0})", ex.ArBatchName);
                        UpdateStatus(setStatusAndPercent,
                            errorMessages,
                            wflPatient,
                            totalRecords, currentRecordsProcessed, message);

                        continue;
                    }
                    catch (Exception e)
                    {
                        // Any other failure for this patient is reported with its stack trace and
                        // added to the error list, and the loop continues.
                        UpdateStatus(setStatusAndPercent,
                            errorMessages, 
                            wflPatient,
                            totalRecords, currentRecordsProcessed, string.Format("Exception: {0} {1}", e.Message, e.StackTrace));
                    }
                }


                // Saved once, after every patient group has been attempted and before the
                // recompute reads the new superbills in its own context.
                loadObjectContext.SaveChanges();



                RecomputeSuperbills(loadObjectContext, arbatchUid, newSuperbillUidList, ledgerSyncHelper, wfl);    

            }
            

            

        }

        /// <summary>
        /// Recomputes financials only for the newly created superbills, in a fresh sibling context,
        /// using the run's shared sync helper.
        /// </summary>
        private static void RecomputeSuperbills(ObjectContext objectContext, Guid arBatchUid, List<Guid> newSuperbillUidList, LedgerSyncHelper ledgerSyncHelper, WorkflowLog workflowLog)
        {
            using (ObjectContext recomputeContext = objectContext.CreateSiblingContext())
            {
                string errorMessage;
                Superbill.RecomputeFinancials(recomputeContext, newSuperbillUidList, out errorMessage, workflowLog, ledgerSyncHelper);
                recomputeContext.SaveChanges();
            }
        }


        /// <summary>
        /// Sends one message to up to three places: the progress callback, the given log and, when
        /// errorMessages is non-null, the error list. Callers pass null for ordinary progress and
        /// the list only for failures.
        /// </summary>
        private static void UpdateStatus(SetStatusAndPercentHandler setStatusAndPercent, IList<string> errorMessages, WorkflowLog workflowLog, int totalToProcess, int currentProcessedCount, string message)
        {
            setStatusAndPercent(totalToProcess, currentProcessedCount, message);
            workflowLog.Add(message);
            if (errorMessages != null )
            {
                errorMessages.Add(message);
            }
        }

        /// <summary>
        /// Moves every procedure from each of a patient's original superbills onto the new
        /// superbill, then renumbers the new superbill's procedures. Each original is fetched again
        /// into the patient context so the moves act on objects that context tracks. The group's
        /// load-context copies are still used for external IDs and as the diagnosis source.
        /// </summary>
        private static void ProcessSuperbillsIntoNewPatientSuperbill(KeyValuePair<Guid, List<Superbill>> patientSuperbillList,
            Guid patientUid,
            WorkflowLog wflPatient,
            ObjectContext patientObjectContext,
            Superbill newPatientSuperbill)
        {
            foreach (Superbill superbill in patientSuperbillList.Value)
            {
                WorkflowLog wflSuperbill = WorkflowLog.Create( string.Format ("Processing Superbill: {0}", superbill.ExternalID), wflPatient );                

                // Loads this superbill, scoped to the patient, into the patient context;
                // FindObject then returns that loaded instance.
                patientObjectContext.FetchEntityList("LoadSuperbill", "@guid", superbill.SuperbillUid, "@patientUid", patientUid);

               Superbill newSuperbill =  new SuperbillFactory(patientObjectContext).FindObject(superbill.SuperbillUid);

               // The helper was set on the load-context instance only; copying it here makes
               // ledger syncing in the patient context follow the same rules.
               newSuperbill.LedgerSyncHelper = superbill.LedgerSyncHelper;

               wflSuperbill.Add( string.Format ("Loaded Superbill: {0}", superbill.ExternalID));


                if (newSuperbill.SuperbillProcedureSuperbill.Count > 0 )
                {
                    // Iterates from the end, so that if a move takes a procedure out of this
                    // collection, the lower indexes still to be visited stay valid.
                    for (int i = newSuperbill.SuperbillProcedureSuperbill.Count - 1; i >= 0; i--)
                    {
                        SuperbillProcedure superbillProcedureMoved = newSuperbill.SuperbillProcedureSuperbill[i];

                        WorkflowLog wflSP = WorkflowLog.Create(string.Format ("Moving Procedure {0}", superbillProcedureMoved.Procedure.Code ), wflSuperbill);


                        Superbill.MoveSuperbillProcedureToAlternateTargetSuperbill(superbillProcedureMoved,
                            newPatientSuperbill, wflSP );

                        // Runs after each move and reads the original superbill's diagnoses,
                        // rewriting this procedure's pointers to the new superbill's display
                        // orders.
                        ProcessSuperbillDiagnosisOntoNewPatientSuperbill(newPatientSuperbill, superbillProcedureMoved, superbill, wflSP );
                    }
                }
                else
                {
                    wflSuperbill.Add("Found 0 Superbill Procedures in this Superbill");
                }


                wflSuperbill.Add(string.Format("Completing Superbill: {0}", superbill.ExternalID));
                // Each original superbill is marked complete once its procedures are moved,
                // including one that had no procedures.
                newSuperbill.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_Complete;
            }

            // Runs once per patient, after all originals are moved, so the numbering covers the
            // combined procedure list.
            ReorderSuperbillProcedures(newPatientSuperbill, wflPatient);

        }

       /// <summary>
       /// Numbers the new superbill's procedures 1..n in ascending service start order and widens
       /// the superbill's service dates to cover them. Dates only move outward: an earlier computed
       /// start or a later computed end is applied, and anything else is ignored.
       /// </summary>
       private static void ReorderSuperbillProcedures(Superbill newPatientSuperbill, WorkflowLog workflowLog)
        {
            WorkflowLog wflSuperbill = WorkflowLog.Create(string.Format("Resort And Reset Service Dates on Superbill: {0}", newPatientSuperbill.ExternalID),
                                                          workflowLog);


            wflSuperbill.Add( "Resort Procedures By Service Date Start (ASC)");
            // Seeded at the extremes so the first procedure replaces them; with no procedures they
            // stay at the extremes and the widening checks below change nothing.
            NeoDate dateStart = DateTime.MaxValue;
            NeoDate dateEnd = DateTime.MinValue;

            IEntityObjectList<SuperbillProcedure> superbillProcedureList =
                newPatientSuperbill.SuperbillProcedureSuperbill.GetSortedList("ProcedureServiceDateStart");

            // Example: procedures starting on day 5, day 2 and day 8 sort to day 2, 5, 8 and get
            // DisplayOrder 1, 2, 3; if the superbill starts on day 3, its start moves to day 2.
            for (int i = 1; i <= superbillProcedureList.Count; i++)
            {
                superbillProcedureList[i - 1].DisplayOrder = i;

                if (dateStart > superbillProcedureList[i - 1].ProcedureServiceDateStart)
                {
                    dateStart = superbillProcedureList[i - 1].ProcedureServiceDateStart;
                }

                if ( dateEnd < superbillProcedureList[i-1].ProcedureServiceDateEnd)
                {
                    dateEnd = superbillProcedureList[i - 1].ProcedureServiceDateEnd;
                }
            }



            wflSuperbill.Add( string.Format("Modify Service Dates on Superbill - Existing {0}/{1} - Calculated {2}/{3}", newPatientSuperbill.ServiceDateStart,
                newPatientSuperbill.ServiceDateEnd,
                dateStart,
                dateEnd));


            if (dateStart < newPatientSuperbill.ServiceDateStart)
            {
                newPatientSuperbill.ServiceDateStart = dateStart;
            }

            if (dateEnd > newPatientSuperbill.ServiceDateEnd)
            {
                newPatientSuperbill.ServiceDateEnd = dateEnd;
            }
        }



        /// <summary>
        /// Ensures every diagnosis of the source superbill exists on the new superbill and remaps
        /// the moved procedure's diagnosis pointers from source display orders to the new
        /// superbill's orders. A diagnosis that a procedure points at more than once keeps only its
        /// first pointer; later ones are set to 0.
        /// </summary>
        private static void ProcessSuperbillDiagnosisOntoNewPatientSuperbill(Superbill newPatientSuperbill,
            SuperbillProcedure superbillProcedureMoved,
            Superbill movedFrom,
            WorkflowLog workflowLog)
        {
            WorkflowLog wflSBD = WorkflowLog.Create("Process Superbill Diagnosis Onto New Patient Superbill", workflowLog);

            // Working list of the new superbill's diagnoses; clones are added as they are made, so
            // a later source diagnosis can match one cloned earlier in this call.
            List<IDiagnosis> newSuperbillDiagnosisList = new List<IDiagnosis>();

            foreach (SuperbillDiagnosis superbillDiagnosis in newPatientSuperbill.SuperbillDiagnosisSuperbill)
            {
                newSuperbillDiagnosisList.Add(superbillDiagnosis);
            }


            // Maps each source diagnosis's display order to "newOrder;description"; the
            // description later detects repeats among one procedure's pointers.
            Dictionary<int, string> dictionaryDisplayOrderAndFullDescription = new Dictionary<int, string>();


            foreach (SuperbillDiagnosis superbillDiagnosis in movedFrom.SuperbillDiagnosisSuperbill)
            {
                int? match = null;

                // ContainedInList reports whether an equal diagnosis is already in the list and
                // may set match to its position there.
                bool diagnosisExistsOnNewSuperbill = superbillDiagnosis.ContainedInList(newSuperbillDiagnosisList, ref match);


                if (!diagnosisExistsOnNewSuperbill)
                {

                    Dictionary<string, object> initParams = new Dictionary<string, object>()
                    { 
                     { "SuperbillUid" , newPatientSuperbill.SuperbillUid }
                   };
                    // The clone is created in the new superbill's context and attached to the new
                    // superbill through its SuperbillUid.
                    SuperbillDiagnosis superbillDiagnosisNew = superbillDiagnosis.Clone(newPatientSuperbill.Context, initParams);


                    // A cloned diagnosis takes the new superbill's diagnosis count at this moment
                    // as its display order.
                    match = newPatientSuperbill.SuperbillDiagnosisSuperbill.Count;                                                            
                    superbillDiagnosisNew.DisplayOrder = match.Value;

                    wflSBD.Add(string.Format("Created Diagnosis ({0}) at Display Order {1} ", superbillDiagnosis.FullDescription, match.Value));

                    newSuperbillDiagnosisList.Add(superbillDiagnosisNew);
                }
                else
                {
                    // A found diagnosis for which no position was reported is logged, and later
                    // mapped, with order 0.
                    wflSBD.Add(string.Format("Found Diagnosis ({0}) at Display Order {1} ", superbillDiagnosis.FullDescription, match.HasValue ? match.Value : 0));
                }


                // Keyed by the source display order, because the procedure's pointers still hold
                // source orders.
                dictionaryDisplayOrderAndFullDescription.Add( superbillDiagnosis.DisplayOrder ,
                    string.Format("{0};{1}",  match.HasValue ? match.Value : 0, superbillDiagnosis.FullDescription));

            }



            List<string> diagnosisIdList = new List<string>();
            // Walks DiagnosisPointer1 through DiagnosisPointer24; pointers with a value of 0 or
            // less are left unchanged.
            for (int iDiag = 1; iDiag <= 24; iDiag++)
            {
                // Each pointer is read through its string form and parsed, so its value must be
                // numeric.
                int displayOrder = int.Parse(superbillProcedureMoved.GetProperty(string.Format("DiagnosisPointer{0}", iDiag)).ToString());
                
                if (displayOrder > 0 )
                {
                    // A pointer to a source order with no diagnosis maps to "0;<NA>", which sets
                    // that pointer to 0.
                    string[] split = (dictionaryDisplayOrderAndFullDescription.ContainsKey(displayOrder)
                        ? dictionaryDisplayOrderAndFullDescription[displayOrder]
                        : 0 + ";" + "<NA>").Split(';');
                      



                    // Example: source diagnoses A at order 1 and B at order 2 map to new orders 4
                    // and 5; pointers 2, 1, 2 become 5, 4, 0, because the third pointer repeats B.
                    if (!diagnosisIdList.Contains(split[1]))
                    {
                        wflSBD.Add( string.Format("Assigning Diagnosis Pointer ({0} - {1}) to Display Order {2} ", iDiag, split[1], int.Parse(split[0])));
                        superbillProcedureMoved.SetProperty(string.Format("DiagnosisPointer{0}", iDiag), int.Parse(split[0]));
                        diagnosisIdList.Add(split[1]);
                    }
                    else
                    {
                        wflSBD.Add(string.Format("Not Assigning Diagnosis Pointer ({0} - {1}) to Display Order {2}, Already assigned to this procedure - clearing Pointer ", iDiag, split[1], int.Parse(split[0])));

                        superbillProcedureMoved.SetProperty(string.Format("DiagnosisPointer{0}", iDiag), 0);
                    }

                }
            }


        }

        /// <summary>
        /// Clones the patient's first superbill into the patient context as the merge target. It
        /// then applies the run's batch, financial center, service site and provider overrides and
        /// gives the clone its own external ID.
        /// </summary>
        private static Superbill CreateNewPatientSuperbill(
                Guid arbatchUid,
                Guid financialCenterUid,
                Guid serviceSiteUid,
                Guid claimingProviderUid,
                Guid renderingProviderUid,
                Superbill firstSuperbill,
                WorkflowLog workflowLog, 
                ObjectContext patientObjectContext )
        {
            WorkflowLog wflSuperbill = WorkflowLog.Create(string.Format("Creating new Superbill from Superbill {0}", firstSuperbill.ExternalID), workflowLog);


           
                    
            Dictionary<string, object> initParams = new Dictionary<string, object>()
            { 
                     {"VisitUid" , System.Guid.Empty },
                     {"AppointmentUid" , System.Guid.Empty },
                     {"PatientCaseUid" , System.Guid.Empty },
                     {"FeeSchedulePeriodUid" , System.Guid.Empty },
                     {"AmountAllowedSchedulePeriodUid" , System.Guid.Empty }
                   };



            // The five links set to Guid.Empty in initParams are not carried over from the first
            // superbill onto the clone.
            Superbill newPatientSuperbill = firstSuperbill.Clone(patientObjectContext, initParams);


            wflSuperbill.Add("Set Financial Attributes for new Superbill");


            newPatientSuperbill.SetOverrideFinancialDetails(arbatchUid, financialCenterUid,
                                                 serviceSiteUid,
                                                 claimingProviderUid, renderingProviderUid);

            newPatientSuperbill.AssignUniqueExternalID(true );


            wflSuperbill.Add( string.Format("Created new Superbill: {0}", newPatientSuperbill.ExternalID));

            return newPatientSuperbill;
        }

        /// <summary>
        /// Writes the whole run log as one audit entry; any exception from the write is caught
        /// here, so it does not change the outcome of Process.
        /// </summary>
        private static void WriteAudit(ObjectContext objectContext, WorkflowLog workflowLog)
        {
            try
            {
                WorkflowAuditWriteArgs workflowAuditWriteArgs = new WorkflowAuditWriteArgs()
                {
                    WorkflowDescription = "Master Claim Processed",
                    WorkflowLog = workflowLog 
                };
                AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(objectContext, workflowAuditWriteArgs);
            }
            catch
            {

            }
        }

        private static void SendMessageToUserWithFailures(IList<string> errorMessages, Guid userUid)
        {
        }

        /// <summary>
        /// True when every superbill has the same account as the first one; an empty list also
        /// returns true.
        /// </summary>
        private static bool ValidateForSingleAccount(IList<Superbill> superbillList)
        {
            if (superbillList.Count == 0)
            {
                return true;
            }

            Guid unonAccountUid = superbillList[0].AccountUid;

            foreach (Superbill superbill in superbillList)
            {
                if (superbill.AccountUid != unonAccountUid)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the requested superbills through the LoadMasterClaimDetails fetch into the given
        /// context, passing the uids as one comma-separated string together with the run's override
        /// values.
        /// </summary>
        private static void PreloadObjectContext(ObjectContext objectContext,
            IList<Guid> superbillUidList,
            Guid arbatchUid,
            Guid financialCenterUid,
            Guid serviceSiteUid,
            Guid claimingProviderUid,
            Guid renderingProviderUid,
            Guid targetSuperbillStatusUid,
            WorkflowLog workflowLog)
        {
            WorkflowLog wflContext = WorkflowLog.Create("Pre Load Object Context", workflowLog);


            string superbillUidDelimited = CreateSuperbillUidList(superbillUidList);

            wflContext.Add( string.Format ("Superbill List: {0}", superbillUidDelimited));

            // Parameters are given as alternating name and value arguments.
            objectContext.FetchEntityList(
                "LoadMasterClaimDetails",
                "@superbillUidList", superbillUidDelimited, 
                "@arBatchUid", arbatchUid,
                "@financialCenterUid", financialCenterUid,
                "serviceSiteUid", serviceSiteUid,
                "@claimingProviderUid", claimingProviderUid,
                "renderingProviderUid", renderingProviderUid,
                "@targetSuperbillStatus", targetSuperbillStatusUid);

            // Counts every superbill the context now holds; the count is only logged.
            IEntityObjectList<Superbill> superbillList =
                new SuperbillFactory(objectContext).FindAllObjects();

            wflContext.Add(string.Format ("Loaded {0} Superbills from LoadMasterClaimDetails", superbillList.Count));

        }


        /// <summary>
        /// Groups every superbill in the context by PatientUid and attaches the shared sync helper
        /// to each one.
        /// </summary>
        private static Dictionary<Guid, List<Superbill>> CreatePatientSuperbillList(ObjectContext objectContext, LedgerSyncHelper ledgerSyncHelper)
        {
            Dictionary<Guid, List<Superbill>> combinedList = new Dictionary<Guid, List<Superbill>>();

            IEntityObjectList<Superbill> totalSuperbillList = new SuperbillFactory(objectContext).FindAllObjects();



            foreach (Superbill superbill in totalSuperbillList)
            {
                if (!combinedList.ContainsKey(superbill.PatientUid))
                {
                    combinedList.Add(superbill.PatientUid, new List<Superbill>());
                }

                superbill.LedgerSyncHelper = ledgerSyncHelper;

                combinedList[superbill.PatientUid].Add(superbill);
            }


            return combinedList;
        }

        /// <summary>
        /// Joins the uids with commas and no trailing separator; for example, two uids give
        /// "uid1,uid2".
        /// </summary>
        private static string CreateSuperbillUidList(IList<Guid> superbillUidList)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Guid superbillUid in superbillUidList)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(superbillUid.ToString());
            }
            return sb.ToString();
        }
    }
}
