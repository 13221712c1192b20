/*
 * Turns a list of superbills into a credit-card consent batch process, and later runs each detail
 * of that process to charge stored annual consents against the superbills' outstanding balances.
 * CreateBatchProcessForCreditCardConsent groups the superbills by account responsible party and
 * then by merchant id. It writes one BatchProcessDetail per group, and the detail's
 * IntermediateXml lists the group's superbill uids. ProcessBatchDetail reloads one detail and asks
 * the ICreditCardProcessor for the party's consents. For each usable consent it sizes a charge to
 * the outstanding balance, posts the payment into an open AR batch, auto-allocates the resulting
 * deposit and records the allocations back into the detail's XML. The AR batch uid is kept in the
 * parent BatchProcess's IntermediateXml so that later details reuse the same batch while it stays
 * open. The internal classes at the end read and write these XML documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

using cyviRix.Framework.Reporting;

using cyviRix.Prm.BusinessObject;

using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Stateless helpers; every call gets its ObjectContext or entities from the caller and works
    /// in sibling contexts it creates and disposes itself.
    /// </summary>
    public static class CreditCardConsentBatchProcessHelper
    {
        /*****************************************************************/
        /* Refactored Methods */

        public static List<Superbill> GetSortedSuperbillList(ObjectContext objectContext, List<Guid> superbillUidList)
        {
            // Builds an OR qualifier that matches any SuperbillUid in the list, so one Find call
            // loads all of the requested superbills.
            FetchSpecification superbillFetchSpecification = new FetchSpecification(typeof(Superbill));
            Neo.Core.Qualifiers.DynamicQualifier superbillDynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            superbillDynamicQualifier.AppendMultipleOrCondition("SuperbillUid", superbillUidList.ToArray());
            superbillFetchSpecification.Qualifier = superbillDynamicQualifier.Qualifer;

            IEntityObjectList<Superbill> superbillList = new SuperbillFactory(objectContext).Find(superbillFetchSpecification);

            // Copies the entity list into a plain List in the order Find returned it; this method
            // applies no sort of its own.
            return superbillList.Select(sb => sb).ToList();
        }

        /// <summary>
        /// Every new entity is created in one sibling context and written by the single SaveChanges
        /// below, so nothing is persisted until all details are built. For example, superbills A
        /// and B for party P at merchant 5, plus C for P at merchant 7, give two details for P: one
        /// listing A and B, and one listing C.
        /// </summary>
        public static Guid CreateBatchProcessForCreditCardConsent(ObjectContext objectContext, List<Superbill> superbillList)
        {
            using (ObjectContext processObjectContext = objectContext.CreateSiblingContext())
            {
                // Parties come from the superbills' own Account navigation, while the BatchProcess
                // and its details live in processObjectContext.
                IEntityObjectList<AccountResponsibleParty> accountResponsiblePartyList = getAccountResponsiblePartyList(superbillList);
                BatchProcess batchProcess = createBatchProcess(processObjectContext);
                foreach (AccountResponsibleParty accountResponsibleParty in accountResponsiblePartyList)
                {
                    // Superbills with an empty FinancialCenterUid are left out, so a party whose
                    // superbills all lack a financial center gets no detail at all.
                    Dictionary<int, List<SuperbillConsentDetail>> superbillConsentDetailListByMerchantId = getSuperbillUidListForAccountResponsiblePartyByMerchantId(accountResponsibleParty, superbillList);
                    foreach (KeyValuePair<int, List<SuperbillConsentDetail>> superbillConsentDetailListByMerchantIdKvp in superbillConsentDetailListByMerchantId)
                    {
                        List<SuperbillConsentDetail> superbillConsentDetailList = superbillConsentDetailListByMerchantIdKvp.Value;
                        CreditCardConsentBatchProcessDetailXml processXml = new CreditCardConsentBatchProcessDetailXml();
                        // The merchant id is stored on the XML root so that ProcessBatchDetail can
                        // later query consents for that merchant only.
                        processXml.MerchantId = superbillConsentDetailListByMerchantIdKvp.Key;
                        foreach (SuperbillConsentDetail superbillConsentDetail in superbillConsentDetailList)
                        {
                            processXml.AddSuperbill(superbillConsentDetail);
                        }
                        // The detail is created in batchProcess's context, which is
                        // processObjectContext, so the SaveChanges below persists it together with
                        // the process.
                        BatchProcessDetail batchProcessDetail = createBatchProcessDetail(batchProcess, accountResponsibleParty, processXml);
                    }

                }

                // Save the Process
                processObjectContext.SaveChanges();

                // The uid is read inside the using block, before the context is disposed.
                return batchProcess.BatchProcessUid;
            }
        }

        // Helpers
        private static IEntityObjectList<AccountResponsibleParty> getAccountResponsiblePartyList(List<Superbill> superbillList)
        {
            // Duplicates are removed with Contains, so each party appears once, in the order it is
            // first met among the superbills.
            IEntityObjectList<AccountResponsibleParty> accountResponsiblePartyList = ObjectContext.EntityMapFactory.CreateEntityList<AccountResponsibleParty>();

            foreach (Superbill superbill in superbillList)
            {
                // Each superbill must have a loaded Account with an AccountResponsibleParty.
                AccountResponsibleParty accountResponsibleParty = superbill.Account.AccountResponsibleParty;
                if (!accountResponsiblePartyList.Contains(accountResponsibleParty))
                {
                    accountResponsiblePartyList.Add(accountResponsibleParty);
                }
            }

            return accountResponsiblePartyList;
        }

        /// <summary>
        /// Returns merchant id → superbill details for one party. It is called once per party and
        /// scans the whole superbill list each time, filtering by party uid and a non-empty
        /// FinancialCenterUid.
        /// </summary>
        private static Dictionary<int, List<SuperbillConsentDetail>> getSuperbillUidListForAccountResponsiblePartyByMerchantId(AccountResponsibleParty accountResponsibleParty, List<Superbill> superbillList)
        {
            Dictionary<int, List<SuperbillConsentDetail>> superbillConsentDetailListByMerchantId = new Dictionary<int, List<SuperbillConsentDetail>>();

            foreach (Superbill superbill in superbillList)
            {
                if ((superbill.Account.AccountResponsiblePartyUid == accountResponsibleParty.AccountResponsiblePartyUid) &&
                    (superbill.FinancialCenterUid != Guid.Empty))
                {
                    // The merchant id comes from the superbill's financial center, so superbills
                    // under different centers that share a merchant id fall into the same group.
                    int merchantId = superbill.FinancialCenter.MerchantId_ForCreditCardUse(null);

                    SuperbillConsentDetail superbillConcentDetail = new SuperbillConsentDetail()
                    {
                        SuperbillUid = superbill.SuperbillUid,
                        FinancialCenterUid = superbill.FinancialCenterUid,
                        MerchantId = merchantId
                    };

                    // A bucket is created the first time a merchant id is seen; later superbills
                    // with that id are appended to it.
                    if (!superbillConsentDetailListByMerchantId.ContainsKey(merchantId))
                    {
                        superbillConsentDetailListByMerchantId.Add(merchantId, new List<SuperbillConsentDetail>());
                    }

                    superbillConsentDetailListByMerchantId[merchantId].Add(superbillConcentDetail);
                }
            }

            return superbillConsentDetailListByMerchantId;
        }

        /// <summary>
        /// Only sets fields on a new BatchProcess; saving is left to the caller's context.
        /// </summary>
        private static BatchProcess createBatchProcess(ObjectContext objectContext)
        {
            BatchProcess batchProcess = new BatchProcessFactory(objectContext).CreateObject();
            batchProcess.BatchProcessTypeUid = SystemGuid.CreditCardConsentsBatchProcessTypeUid;
            // The suffix is only the millisecond part of the current time, a number from 0 to 999.
            batchProcess.Name = "CC Consents - " + DateTime.Now.Millisecond.ToString();
            batchProcess.Status = BatchProcess.Statuss.None;
            // Details are created with Selected = true, and AutoStartDetail is set here.
            batchProcess.AutoStartDetail = true;

            return batchProcess;
        }

        private static BatchProcessDetail createBatchProcessDetail(BatchProcess batchProcess, AccountResponsibleParty accountResponsibleParty, CreditCardConsentBatchProcessDetailXml processXml)
        {
            BatchProcessDetail batchProcessDetail = new BatchProcessDetailFactory(batchProcess.Context).CreateObject();
            batchProcessDetail.BatchProcessUid = batchProcess.BatchProcessUid;
            batchProcessDetail.Selected = true;
            batchProcessDetail.IntermediateXml = processXml.ToXML();
            // Uid stores the party's uid; ProcessBatchDetail reads it back as arpUid to query
            // consents.
            batchProcessDetail.Uid = accountResponsibleParty.AccountResponsiblePartyUid;

            return batchProcessDetail;
        }
    
        /*****************************************************************/
        /* Batch Processes Routines */

        public static void ProcessBatchDetail(BatchProcessDetail batchProcessDetailTarget, ICreditCardProcessor creditCardProcessor)
        {
            // The log gathers entries for the whole run, and the finally block writes it as an
            // audit whether the method returns, returns early or throws.
            WorkflowLog workflowLog = WorkflowLog.Create(nameof(CreditCardConsentBatchProcessHelper) + ".ProcessBatchDetail", WorkflowLog.RecordTypeEnum.Feature);
            try
            {
                Guid batchProcessDetailUid = batchProcessDetailTarget.BatchProcessDetailUid;
                // Reloads the detail by uid in a sibling context so that its XML changes are saved
                // apart from the caller's context; if the detail no longer exists, nothing is
                // processed.
                using (ObjectContext batchProcessObjectContext = batchProcessDetailTarget.Context.CreateSiblingContext())
                {
                    BatchProcessDetail batchProcessDetail = new BatchProcessDetailFactory(batchProcessObjectContext).FindObject(batchProcessDetailUid);
                    if (batchProcessDetail == null)
                    {
                        return;
                    }

                    // Parses the MerchantId attribute, the Superbill elements and the Deposit
                    // element written by CreateBatchProcessForCreditCardConsent or by an earlier
                    // run.
                    CreditCardConsentBatchProcessDetailXml batchProcessXml = new CreditCardConsentBatchProcessDetailXml(batchProcessDetail.IntermediateXml);

                    workflowLog.Add("Batch Process Detail Loaded: " + batchProcessDetailUid.ToString(), true);
                    // Set Consent Processing variables
                    Guid arpUid = batchProcessDetail.Uid /* The key holder in batch process target */;
                    // The merchant id from the XML selects which of the processor's per-merchant
                    // aggregates is used below.
                    int merchantId = batchProcessXml.MerchantId;

                    workflowLog.Add("AccountResponsiblePartyUid: " + arpUid.ToString(), true);
                    workflowLog.Add("MerchantId: " + merchantId.ToString(), true);

                    // Load Active Consents From CC Processor
                    AnnualConsentResponse currentAnnualConsentResponse = refreshCreditCardAuthorization(merchantId, arpUid, creditCardProcessor);

                    // These totals are only logged; they cover the whole response, not just this
                    // party and merchant.
                    string currentAutorizationTotal = currentAnnualConsentResponse.TotalAmount.ToString();
                    int currentAutorizationCount = currentAnnualConsentResponse.ConsentList.Count;
                    workflowLog.Add($"currentAutorizationTotal:currentAutorizationCount  {currentAutorizationTotal}:{currentAutorizationCount}", true);

                    // Loop through Authorization List
                    AnnualConsentAggregateByMerchantId annualConsentAggregateByMerchantId = currentAnnualConsentResponse.AnnualConsentAggregatesByArp[arpUid].AnnualConsentAggregatesByMerchantId[merchantId];
                    // The indexers on the line above need the response to contain entries for this
                    // party and merchant. Each consent is tried in turn, in the order the
                    // aggregate lists them.
                    foreach (var consentDetail in annualConsentAggregateByMerchantId.AccountResponsiblePartyConsentDetailList)
                    {
                        // Each consent gets a child log under the main one, so the audit shows
                        // each consent's steps separately.
                        WorkflowLog consentWorkflowLog = WorkflowLog.Create("Consent Loop", workflowLog);

                        consentWorkflowLog.Add($"Consent Id: {consentDetail.ConsentId}", true);

                        decimal currentDollarsAvailable = consentDetail.Amount;
                        consentWorkflowLog.Add($"Consent Amount: {currentDollarsAvailable}", true);

                        consentWorkflowLog.Add("Consent ExpirationDate: " + consentDetail.ExpirationDate, true);
                        bool isConsentExpired = consentDetail.IsConsentExpired();
                        consentWorkflowLog.Add($"Consent IsExpired: {isConsentExpired}", true);

                        // Only consents with a positive amount that have not expired are charged;
                        // all others are just logged.
                        if ((currentDollarsAvailable > decimal.Zero) &&
                            (!isConsentExpired))
                        {
                            // Each consent gets its own sibling context and SaveChanges, so a
                            // deposit made for one consent is saved before the next consent is
                            // tried. The superbills are reloaded in that context.
                            using (ObjectContext consentProsessingObjectContext = batchProcessObjectContext.CreateSiblingContext())
                            {
                                // Get Sorted Superbill List (By Oldest to Newest)
                                IEntityObjectList<Superbill> superbillList = getSortedSuperbillList(consentProsessingObjectContext, batchProcessXml, consentWorkflowLog);

                                // Distribute Auth Funds
                                // Ensure we withdraw exactly the current outstanding COB (don't withdraw less or more)
                                decimal targetDepositAmount = distributeAvailableFunds(consentDetail.Amount, superbillList);

                                // When there is nothing to charge, break leaves the whole consent
                                // loop, not only this consent. The using block disposes this
                                // context without saving, and the XML is still saved after the
                                // loop.
                                if (targetDepositAmount <= decimal.Zero)
                                {
                                    consentWorkflowLog.Add("Target Amount Left = 0 - Break", true);
                                    break;
                                }

                                // May create and save a new AR batch. It also changes
                                // BatchProcess.IntermediateXml in batchProcessObjectContext, which
                                // is persisted by the SaveChanges after the loop.
                                Guid arBatchUid = getArBatchUid(batchProcessDetail);

                                // Charges the consent for exactly targetDepositAmount and looks up
                                // the resulting deposit in this consent's context.
                                Deposit deposit = createDepositFromAuthorization(consentProsessingObjectContext, arpUid, targetDepositAmount,
                                                                                    consentDetail, arBatchUid,
                                                                                    creditCardProcessor, consentWorkflowLog);

                                if (deposit != null)
                                {
                                    consentWorkflowLog.Add("Created Deposit: " + deposit.ReferenceNumber, true);

                                    // Update xml
                                    batchProcessXml.Deposit.ReferenceNumber = deposit.ReferenceNumber;
                                    // The XML holds a single Deposit, so when several consents
                                    // create deposits, only the last one is kept.
                                    batchProcessXml.Deposit.Amount = deposit.Amount;
                                    batchProcessXml.Deposit.DepositUid = deposit.DepositUid;

                                    // Auto Allocate Deposit
                                    decimal actualDistribtutionAmount = autoAllocateDeposit(deposit, superbillList, batchProcessXml);
                                    // This is the deposit's amount as returned by
                                    // autoAllocateDeposit, not a sum of the allocations.
                                    consentWorkflowLog.Add("actualDistribtutionAmount: " + actualDistribtutionAmount.ToString(), true);
                                }
                                else
                                {
                                    consentWorkflowLog.Add("Deposit Not Created", true);
                                }

                                // Save
                                consentProsessingObjectContext.SaveChanges();
                            }   // USING consentProsessingObjectContext
                        }
                        else
                        {
                            consentWorkflowLog.Add("Not Processed - Either Amount is <=0 or Consent is expired", true);
                        }
                    }

                    // Save
                    batchProcessDetail.IntermediateXml = batchProcessXml.ToXML();
                    // Both XML fields get the same serialized document, which now includes the
                    // deposit and the per-superbill allocation results.
                    batchProcessDetail.DetailXml = batchProcessXml.ToXML();
                    // Also persists the BatchProcess IntermediateXml set by getArBatchUid, because
                    // that BatchProcess was loaded through this context.
                    batchProcessObjectContext.SaveChanges();
                }   // USING batchProcessObjectContext
            }
            catch (Exception ex)
            {
                // The exception text is added to the log before the rethrow, so the audit written
                // in finally includes it; throw; keeps the original stack trace.
                workflowLog.Add("Exception: " + ex.Message, true);
                throw;
            }
            finally
            {
                WorkflowAuditWriteArgs workflowAuditWriteArgs = new WorkflowAuditWriteArgs()
                {
                                            WorkflowDescription = "Test CreditCardConsentBatchProcessHelper",
                                            WorkflowLog = workflowLog
                };

                // Written through the caller's original context, not the disposed sibling, so the
                // audit can be saved after any outcome.
                AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(batchProcessDetailTarget.Context, workflowAuditWriteArgs);
            }
        }

        /// <summary>
        /// Returns the AR batch uid recorded on the parent BatchProcess if that batch is still
        /// open; otherwise it creates a new open batch and records its uid for later details.
        /// </summary>
        private static Guid getArBatchUid(BatchProcessDetail batchProcessDetail)
        {
            Guid arBatchUid = Guid.Empty;

            // Vailidate if a batch was already created for this Batch Process
            string batchProcessIntermediateXml = batchProcessDetail.BatchProcess.IntermediateXml;
            CreditCardConsentBatchProcessXml batchProcessXml = new CreditCardConsentBatchProcessXml();

            // The XML is parsed only when it contains the ProcessingInformation root name;
            // otherwise the default object with an empty ArBatchUid is used.
            if (!string.IsNullOrEmpty(batchProcessIntermediateXml) && batchProcessIntermediateXml.Contains("ProcessingInformation"))
            {
                batchProcessXml = new CreditCardConsentBatchProcessXml(batchProcessIntermediateXml);
                arBatchUid = batchProcessXml.ArBatchUid;
            }

            // If batch not found (first time thru batch processes)
            if (arBatchUid != Guid.Empty)
            {
                ARBatch batchFromProcessXml = new ARBatchFactory(batchProcessDetail.Context).FindObject(arBatchUid);
                // A closed batch falls through, and a new batch replaces it in the XML.
                if (batchFromProcessXml.IsOpen)
                {
                    return batchFromProcessXml.ARBatchUid;
                }
            }

            // Create Batch from scratch
            var arBatchName = string.Format("Credit Card Consent Batch: {0}", batchProcessDetail.BatchProcess.Name);
            // The new batch's user uid comes from a product parameter.
            Guid defaultUserUid = ListProductParameter.GetParameterValue<Guid>(batchProcessDetail.Context, "EasyPay CreditCardDefaultBatchUserUid");

            Guid newARBatchUid = Guid.Empty;
            // The batch is created and saved in its own sibling context, so it is stored before
            // any payment refers to its uid.
            using (ObjectContext arBatchObjectContext = batchProcessDetail.Context.CreateSiblingContext())
            {
                ARBatch arBatch = ARBatch.CreateBatch(
                                                       arBatchObjectContext,
                                                       batchProcessDetail.BatchProcess.Name,
                                                       true, /* Is Open */
                                                       NeoDate.Today,
                                                       arBatchName,
                                                       defaultUserUid,
                                                       (WorkflowLog)null);

                arBatchObjectContext.SaveChanges();
                newARBatchUid = arBatch.ARBatchUid;
            }

            // BatchProcess IntermediateXml is the way to persist this value across multiple batch processes
            batchProcessXml.ArBatchUid = newARBatchUid;
            // Only sets the property; the save happens in ProcessBatchDetail's
            // batchProcessObjectContext.SaveChanges.
            batchProcessDetail.BatchProcess.IntermediateXml = batchProcessXml.ToXML();
            return newARBatchUid;
        }

        /// <summary>
        /// Sends one consent payment to the processor and returns the Deposit whose uid equals the
        /// transaction guid the processor returned. The caller treats a null result as no deposit
        /// created.
        /// </summary>
        private static Deposit createDepositFromAuthorization(ObjectContext objectContext, Guid accountResponsiblePartyUid, decimal targetDepositAmount, 
                                                            AccountResponsiblePartyConsentDetail consentDetail, Guid arBatchUid, 
                                                            ICreditCardProcessor creditCardProcessor, WorkflowLog workflowLog)
        {
            Guid paymentTypeUid = new Guid("40CFD3BD-E9DE-4A2B-A43C-0678D9CABEDB");
            // The consent's own MerchantId and CardType are passed along with the AR batch, so the
            // payment is posted into that batch.
            Guid transactionGuid = creditCardProcessor.ProcessConsentPayment(accountResponsiblePartyUid, consentDetail.ConsentId, consentDetail.MerchantId, 
                                                                            targetDepositAmount, arBatchUid, paymentTypeUid, consentDetail.CardType);

            Deposit ccDeposit = new DepositFactory(objectContext).FindObject(transactionGuid);

            return ccDeposit;
        }

        /// <summary>
        /// Loads the superbills listed in the detail XML and orders them by ServiceDateStart, so
        /// the oldest service dates come first for distribution and allocation.
        /// </summary>
        private static IEntityObjectList<Superbill> getSortedSuperbillList(ObjectContext objectContext, CreditCardConsentBatchProcessDetailXml processXml, WorkflowLog workflowLog)
        {
            WorkflowLog sortedSuperbillListWorkflowLog = WorkflowLog.Create(nameof(getSortedSuperbillList), workflowLog);
            List<ConsentProcessSuperbill> xmlSuperbillList = processXml.SuperbillList;

            List<Guid> superbillUidList = new List<Guid>();
            foreach (ConsentProcessSuperbill xmlSuperbill in xmlSuperbillList)
            {
                superbillUidList.Add(xmlSuperbill.SuperbillUid);
            }

            FetchSpecification superbillFetchSpecification = new FetchSpecification(typeof(Superbill));
            Neo.Core.Qualifiers.DynamicQualifier superbillDynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            superbillDynamicQualifier.AppendMultipleOrCondition("SuperbillUid", superbillUidList.ToArray());
            superbillFetchSpecification.Qualifier = superbillDynamicQualifier.Qualifer;

            // The superbills are fetched through the given context, so they belong to the
            // per-consent context that will be saved after allocation.
            IEntityObjectList<Superbill> superbillList = objectContext.GetObjects<Superbill>(superbillFetchSpecification);

            // This order decides which superbills distributeAvailableFunds counts first when the
            // funds run short.
            superbillList.Sort("ServiceDateStart", SortDirection.Ascending);
            sortedSuperbillListWorkflowLog.Add("SuperbillList Count: " + superbillList.Count.ToString(), true);

            return superbillList;
        }

        /// <summary>
        /// Allocates the deposit over the listed superbills, copies the resulting transactions into
        /// the XML and returns the deposit's amount.
        /// </summary>
        private static decimal autoAllocateDeposit(Deposit deposit, IEntityObjectList<Superbill> superbillList, CreditCardConsentBatchProcessDetailXml processXml)
        {
            List<Guid> superbillUidList = new List<Guid>();
            foreach (Superbill sb in superbillList)
            {
                superbillUidList.Add(sb.SuperbillUid);
            }

            // The uid list limits allocation to the superbills in this detail.
            deposit.AutoAllocate(false, null, superbillUidList);

            updateProcessXmlWithDistributionDetails(deposit, superbillUidList, processXml);

            return (decimal)deposit.Amount;
        }
    
        /// <summary>
        /// Finds the AR transactions that link this deposit to the listed superbills and writes
        /// each one's amount, transaction uid and reference number into the matching XML superbill.
        /// </summary>
        private static void updateProcessXmlWithDistributionDetails(Deposit deposit, List<Guid> superbillList, CreditCardConsentBatchProcessDetailXml processXml)
        {
            FetchSpecification arTransactionFetchSpecification = new FetchSpecification(typeof(AR_Transaction));
            Neo.Core.Qualifiers.DynamicQualifier depositDistributionDynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            depositDistributionDynamicQualifier.AppendMultipleOrCondition("SuperbillUid", superbillList.ToArray());
            // Combined with the OR over superbill uids, this keeps only transactions created from
            // this deposit.
            depositDistributionDynamicQualifier.AppendCondition("DepositUid", deposit.DepositUid);
            arTransactionFetchSpecification.Qualifier = depositDistributionDynamicQualifier.Qualifer;

            IEntityObjectList<AR_Transaction> arTransactionList = deposit.Context.GetObjects<AR_Transaction>(arTransactionFetchSpecification);

            foreach (var arTransaction in arTransactionList)
            {
                // If one superbill has several transactions, each call overwrites the previous
                // values, so the last transaction returned is the one kept.
                processXml.UpdateSuperbillAmountApplied(arTransaction.SuperbillUid, arTransaction.DistributionAmount, arTransaction.TransactionUid, arTransaction.ReferenceNumber);
            }
        }

        // Distribution Helpers
        private static decimal distributeAvailableFunds(decimal currentDollarsAvailable, IEntityObjectList<Superbill> superbillList)
        {
            // Adds up unassigned liability balances in list order and returns the smaller of that
            // sum and the available amount. For example, with 100 available and balances of 40, 30
            // and 50, the running total goes 40, then 70; 100 > 120 is false, so it returns 100.
            // With balances of only 40 and 30, it returns 70.
            decimal totalDollarsDistributed = 0.00m;

            // A zero or negative amount returns 0 without reading any balances.
            if (currentDollarsAvailable <= totalDollarsDistributed)
            {
                return totalDollarsDistributed;
            }

            foreach (Superbill superbill in superbillList)
            {
                // Reads the first aggregate row, so every superbill needs at least one; a null
                // balance counts as 0.
                decimal superbillBalance = (superbill.AR_ViewSuperbillAggregateSuperbill[0].UnAssignedLiabilityBalanceNull.HasValue) ? superbill.AR_ViewSuperbillAggregateSuperbill[0].UnAssignedLiabilityBalance : 0.0m;

                // Strict greater-than: when a balance exactly uses up the funds, the else branch
                // returns the available amount. For example, with 70 available and balances of 40
                // and 30, it returns 70.
                if (currentDollarsAvailable > (totalDollarsDistributed + superbillBalance))
                {
                    totalDollarsDistributed += superbillBalance;
                }
                else
                {
                    totalDollarsDistributed = currentDollarsAvailable;
                    break;
                }
            }

            return totalDollarsDistributed;
        }

        // Consent Card Rtns
        private static AnnualConsentResponse refreshCreditCardAuthorization(int merchantId, Guid accountResponsiblePartyUid, ICreditCardProcessor creditCardProcessor)
        {
            Guid personUid = new Guid("40CFD3BD-E9DE-4A2B-A43C-0678D9CABEDB");
            // Gets this party's annual consents for the merchant from the processor; the response
            // is returned unchanged.
            AnnualConsentResponse annualConsentResponseInitial = creditCardProcessor.GetAnnualConsentsCustom(merchantId, null, accountResponsiblePartyUid, personUid, null);

            return annualConsentResponseInitial;
        }
    }

    /// <summary>
    /// Carries the values found for one superbill while grouping; AddSuperbill copies only
    /// SuperbillUid into the XML.
    /// </summary>
    internal class SuperbillConsentDetail
    {
        public Guid SuperbillUid;
        public Guid FinancialCenterUid;
        public int MerchantId;
    }

    /// <summary>
    /// Reads and writes the BatchProcess-level XML, a ProcessingInformation root holding a single
    /// ArBatch element with the AR batch uid.
    /// </summary>
    internal class CreditCardConsentBatchProcessXml
    {
        public Guid ArBatchUid = Guid.Empty;
    
        // External Methods

        internal CreditCardConsentBatchProcessXml()
        {
        }

        internal CreditCardConsentBatchProcessXml(string xml)
        {
            System.IO.StringReader reader = new System.IO.StringReader(xml);
            XDocument document = XDocument.Load(reader, LoadOptions.None);
            reader.Close();

            XElement arBatchElement = document.Root.Descendants("ArBatch").First();
            if (arBatchElement != null)
            {
                // TryParse sets ArBatchUid to Guid.Empty when the text is not a valid guid, and
                // getArBatchUid then creates a new batch.
                Guid.TryParse(arBatchElement.Value, out ArBatchUid);
            }
        }

        public string ToXML()
        {
            XElement xmlArBatchUid = new XElement("ArBatch", ArBatchUid.ToString());

            // This produces <ProcessingInformation><ArBatch>uid</ArBatch></ProcessingInformation>,
            // the shape the string constructor reads back.
            XDocument doc = new XDocument(new XElement(DOC_ROOT_NAME, xmlArBatchUid));

            return doc.ToString();
        }

        // Constants

        public const string DOC_ROOT_NAME = "ProcessingInformation";
    }

    /// <summary>
    /// Reads and writes the per-detail XML: a GeneratedDocument root with a MerchantId attribute, a
    /// Superbills element of Superbill children, and one Deposit element.
    /// </summary>
    internal class CreditCardConsentBatchProcessDetailXml
    {
        public List<ConsentProcessSuperbill> SuperbillList = new List<ConsentProcessSuperbill>();
        public ConsentProcessDeposit Deposit = new ConsentProcessDeposit();
        /// <summary>
        /// CreateBatchProcessForCreditCardConsent always sets MerchantId, so this default of 1
        /// remains only on objects built and serialized without it.
        /// </summary>
        public int MerchantId = 1;
    
        // External Methods

        internal CreditCardConsentBatchProcessDetailXml()
        {

        }

        internal CreditCardConsentBatchProcessDetailXml(string xml)
        {
            System.IO.StringReader reader = new System.IO.StringReader(xml);
            XDocument document = XDocument.Load(reader, LoadOptions.None);
            reader.Close();

            // The id is parsed as a 16-bit integer, so the stored value must lie between -32768
            // and 32767.
            MerchantId = Int16.Parse(document.Root.Attribute("MerchantId").Value);

            SuperbillList = new List<ConsentProcessSuperbill>();
            // Descendants finds the Superbill elements inside the Superbills wrapper; an empty
            // wrapper gives an empty list.
            foreach (XElement superbillElement in document.Root.Descendants("Superbill"))
            {
                SuperbillList.Add(new ConsentProcessSuperbill(superbillElement));
            }

            // A Deposit element is required; ToXML always writes one, even before any deposit
            // exists.
            Deposit = new ConsentProcessDeposit(document.Root.Descendants("Deposit").First());
        }

        public string ToXML()
        {
            XElement superbillXmlList = new XElement("Superbills");

            foreach (ConsentProcessSuperbill superbill in SuperbillList)
            {
                superbillXmlList.Add(superbill.ToXElement());
            }

            XElement xmlDeposit = Deposit.ToXElement();

            XElement generatedDocumentXml = new XElement("GeneratedDocument", superbillXmlList, xmlDeposit);
            // The attribute name is taken from the field name, which matches the "MerchantId" that
            // the constructor reads.
            generatedDocumentXml.Add(new XAttribute(nameof(MerchantId), MerchantId));

            XDocument doc = new XDocument(generatedDocumentXml);

            return doc.ToString();
        }

        /// <summary>
        /// Only the uid is set; AmountApplied stays null and the transaction fields stay empty
        /// until UpdateSuperbillAmountApplied fills them.
        /// </summary>
        internal void AddSuperbill(SuperbillConsentDetail superbillConsentDetail)
        {
            SuperbillList.Add(new ConsentProcessSuperbill()
            {
                SuperbillUid = superbillConsentDetail.SuperbillUid
            });
        }

        /// <summary>
        /// Updates only the first entry with a matching uid; an unknown uid changes nothing.
        /// </summary>
        internal void UpdateSuperbillAmountApplied(Guid superbillUid, decimal amountApplied, Guid transactionUid, string transactionReferenceNumber)
        {
            foreach (ConsentProcessSuperbill processSuperbill in this.SuperbillList)
            {
                if (processSuperbill.SuperbillUid == superbillUid)
                {
                    processSuperbill.AmountApplied = amountApplied;
                    processSuperbill.TransactionUid = transactionUid;
                    processSuperbill.TransactionReferenceNumber = transactionReferenceNumber;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Holds the deposit's uid as the element text, with Amount and ReferenceNumber as attributes.
    /// </summary>
    internal class ConsentProcessDeposit
    {
        public decimal? Amount;
        public string ReferenceNumber = string.Empty;
        public Guid DepositUid = Guid.Empty;

        internal ConsentProcessDeposit()
        {

        }

        internal ConsentProcessDeposit(XElement depositElement)
        {
            // The element text must be a valid guid; an empty Amount attribute leaves Amount null.
            this.DepositUid = new Guid(depositElement.Value);
            string amountString = depositElement.Attribute("Amount").Value;
            if (amountString != string.Empty)
            {
                this.Amount = Convert.ToDecimal(amountString);
            }
            this.ReferenceNumber = depositElement.Attribute("ReferenceNumber").Value;
        }

        internal XElement ToXElement()
        {
            XElement xDepositElement = new XElement("Deposit", DepositUid.ToString());

            // A null Amount is written as an empty attribute, which the constructor reads back as
            // null. Amount is formatted with ToString and read with Convert.ToDecimal, both using
            // the current culture.
            string xValue = (this.Amount.HasValue) ? this.Amount.ToString() : string.Empty;
            xDepositElement.Add(new XAttribute("Amount", xValue));
            xDepositElement.Add(new XAttribute("ReferenceNumber", this.ReferenceNumber));

            return xDepositElement;
        }
    }

    /// <summary>
    /// Holds one superbill entry of the detail XML: the uid as the element text, and the allocation
    /// results as attributes.
    /// </summary>
    internal class ConsentProcessSuperbill
    {
        internal decimal? AmountApplied = null;
        internal string TransactionReferenceNumber = string.Empty;
        internal Guid TransactionUid = Guid.Empty;
        internal Guid SuperbillUid = Guid.Empty;
    
        internal ConsentProcessSuperbill()
        {

        }

        internal ConsentProcessSuperbill(XElement superbillElement)
        {
            this.SuperbillUid = new Guid(superbillElement.Value);
            string amountString = superbillElement.Attribute("AmountApplied").Value;
            if (amountString != string.Empty)
            {
                this.AmountApplied = Convert.ToDecimal(amountString);
            }
            // ToXElement always writes a TransactionUid attribute, so documents it produces have
            // the value this parse expects.
            this.TransactionUid = new Guid(superbillElement.Attribute("TransactionUid").Value);
            this.TransactionReferenceNumber = superbillElement.Attribute("TransactionReferenceNumber").Value;
        }

        internal XElement ToXElement()
        {
            XElement xSuperbillElement = new XElement("Superbill", SuperbillUid.ToString());

            // A null AmountApplied is written as an empty string, so superbills that have not been
            // allocated round-trip as null.
            string xAmountApplied = (this.AmountApplied.HasValue) ? this.AmountApplied.ToString() : string.Empty;
            xSuperbillElement.Add(new XAttribute("AmountApplied", xAmountApplied));
            xSuperbillElement.Add(new XAttribute("TransactionUid", this.TransactionUid.ToString()));
            xSuperbillElement.Add(new XAttribute("TransactionReferenceNumber", TransactionReferenceNumber));

            return xSuperbillElement;
        }
    }
}
