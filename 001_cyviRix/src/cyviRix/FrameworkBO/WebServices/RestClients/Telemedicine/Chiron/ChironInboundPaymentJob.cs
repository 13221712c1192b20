/*
 * Pulls the past day's telemedicine appointments, asks Chiron for each one's payment, and books
 * any amount found as a deposit against the appointment's superbill. StartJob drives the loop.
 * FindAppointments picks the appointments, and GetPaymentForChironAppointment reads the
 * credentials and queries Chiron in its own object context. CreatePaymentInDralano then writes the
 * deposit, ledger entries and partner transaction into the job's shared context, which is saved
 * once per non-cancelled appointment.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;
using cyviRix.Framework.Interfaces;
using cyviRix.JobEngine.Jobs;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron
{
    public class ChironInboundPaymentJob : JobBase
    {
        public override void StartJob(JobHistory eo, IDBContext dbContext, string sParams)
        {
            // The window runs from 24 hours before the job starts up to its start, so a run at
            // 02:00 covers appointments from 02:00 the previous day to just before 02:00 today.
            DateTime searchStart = DateTime.Now.AddDays(-1);
            DateTime searchEnd = DateTime.Now;
           
            using (ObjectContext oc = dbContext.GetObjectContext("ChironInboundPaymentJob", true))
            {
                IEntityObjectList<Appointment> appointments = this.FindAppointments(oc, searchStart, searchEnd);
                foreach (Appointment appt in appointments)
                {
                    // Cancelled appointments are skipped entirely: no Chiron call and no save.
                    if (appt.AppointmentStatusUid != SystemGuid.CancelledAppointmentStatusUid)
                    {
                        // Null comes back when the Chiron partner is missing or inactive or has no
                        // credentials XML; the appointment then reaches the save with nothing
                        // created.
                        ChironResponse<ChironPaymentDto_In> chironPaymentResponse = this.GetPaymentForChironAppointment(dbContext, appt.AppointmentUid);

                        if (chironPaymentResponse != null && !chironPaymentResponse.hasError)
                        {
                            // Only the first payment's amount is used; a null list, an empty list
                            // or a missing amount all give null and skip posting.
                            string paymentAmountString = chironPaymentResponse.data.payments?.FirstOrDefault()?.amount;
                            if (!string.IsNullOrEmpty(paymentAmountString))
                            {
                                // The amount is taken as hundredths, so "2500" becomes 25.00;
                                // Convert.ToDecimal throws on non-numeric text, which leaves
                                // StartJob for the remaining appointments.
                                decimal paymentAmount = (Convert.ToDecimal(paymentAmountString)) / 100;
                                this.CreatePaymentInDralano(oc, appt, paymentAmount);
                            }    
                        }
                        // Saving per appointment means earlier appointments' postings are already
                        // saved if a later one throws.
                        oc.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Start is inclusive and end exclusive; the single null argument fills both {3} slots, so
        /// only appointments with a patient and a provider match.
        /// </summary>
        private IEntityObjectList<Appointment> FindAppointments(ObjectContext oc, DateTime searchStart, DateTime searchEnd)
        {
            IEntityObjectList<Appointment> appointments = null;
            
            appointments = new AppointmentFactory(oc).Find("StartDateTime >= {0} and StartDateTime < {1} and AppointmentTypeUid = {2} and PatientUid != {3} and ProviderUid != {3}", searchStart, searchEnd, SystemGuid.ListAppointmentType_Telemedicine, null);
            return appointments;
        }

        /// <summary>
        /// Returns false, creating nothing, when the appointment has no visit or the visit has no
        /// superbill. Only the first visit and first superbill are used. Otherwise it returns true
        /// whether or not any amount was distributed.
        /// </summary>
        public bool CreatePaymentInDralano(ObjectContext oc, Appointment appt, decimal paymentAmount)
        {
            if (appt.VisitAppointment.Any())
            {
                Visit visit = appt.VisitAppointment.First();
                if (visit.SuperbillVisit.Any())
                {
                    Superbill superBill = visit.SuperbillVisit.First();
                    string memo = "Chiron ";
                    // A new batch is created on every call, so each posted payment gets its own
                    // batch.
                    ARBatch batch = ARBatch.CreateBatch(oc, "Chiron Transactions", true, NeoDate.Today, "Nightly Automated Chiron Collection Batch )", Guid.Empty, null);
                    Deposit dep = new DepositFactory(oc).CreateObject();
                    dep.Amount = paymentAmount;

                    // The account's responsible party is the payer when one exists, else the
                    // superbill's patient; that person's ExternalID is appended to "Chiron " as
                    // the reference number.
                    if (superBill.Visit.Account?.AccountResponsibleParty != null)
                    {
                        memo += superBill.Visit.Account.AccountResponsibleParty.ExternalID;
                        dep.WhoPaidPersonUid = superBill.Visit.Account.AccountResponsibleParty.PersonUid;
                        dep.ResponsiblePartyUid = superBill.Visit.Account.AccountResponsiblePartyUid;
                    }
                    else
                    {
                        memo += superBill.Visit.Patient.ExternalID;
                        dep.WhoPaidPersonUid = superBill.PatientUid;
                    }

                    dep.ReferenceNumber = memo;
                    dep.DepositDate = DateTime.Today;
                    dep.PaymentTypeUid = new Guid("40814717-1DA2-47F4-B137-C7E685DD944B");
                    dep.ARBatchUid = batch.ARBatchUid;
                    dep.DepositMacro = new ListDepositMacroFactory(oc).FindUnique("DepositMacroUid = {0}", SystemGuid.ListDepositMacro_Visit);

                    // SyncPayment runs before the distribution loop, which reads the deposit's
                    // credit ledger detail through GetPaymentDetail.
                    AR_Ledger paymentLedger = AR_Ledger.SyncPayment(dep, false);

                    if (superBill != null)
                    {
                        AR_ViewSuperbillAggregate agg = new AR_ViewSuperbillAggregateFactory(oc).FindUnique("SuperbillUid = {0}", superBill.SuperbillUid);
                        // Now I need to apply funds to the liability
                        if (agg.UnAssignedLiabilityBalanceNull.GetValueOrDefault(0) > 0)
                        {
                            // Reached only when the unassigned liability balance is above zero, a
                            // null balance counting as zero; otherwise the deposit stays
                            // undistributed. One transaction links the superbill, the deposit and
                            // every distribution below.
                            AR_Transaction tx = AR_Transaction.Create(oc, superBill.SuperbillUid, dep.DepositUid);
                            tx.Notes = string.Format("Chiron payment auto-allocated for deposit with {0}", appt.AppointmentUid);

                            // The partner record stores the full Chiron amount, with both
                            // transaction ids set to the new transaction.
                            PatientPartnerTransaction ppTx = new PatientPartnerTransactionFactory(oc).CreateObject();

                            ppTx.PatientUid = appt.PatientUid;
                            ppTx.IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerChironUid;
                            ppTx.SuperbillUid = superBill.SuperbillUid;
                            ppTx.Amount = paymentAmount;
                            ppTx.PaymentMethod = "Chiron";
                            ppTx.ReferenceNumber = memo;
                            ppTx.CreatedDateTime = DateTime.UtcNow;
                            ppTx.LastModifiedDate = DateTime.UtcNow;
                            ppTx.TransactionUid = tx.TransactionUid;
                            ppTx.OriginalTransactionUid = tx.TransactionUid;

                            decimal amountToDistribute = paymentAmount;
                            decimal distributionAmount = 0;
                            decimal remainingUnassignedBalance = agg.UnAssignedLiabilityBalanceNull.GetValueOrDefault(0);
                            // Procedures are paid in ascending DisplayOrder, each up to its
                            // patient balance, until the payment runs out. Example: 50.00 against
                            // balances 30, 0 and 40 gives 30 to the first, skips the second, and
                            // gives 20 to the third.
                            foreach (SuperbillProcedure proc in superBill.SuperbillProcedureSuperbill.GetSortedList("DisplayOrder", SortDirection.Ascending))
                            {
                                distributionAmount = proc.PatientBalance;
                                if (distributionAmount == 0)
                                {
                                    continue;
                                }
                                if (distributionAmount > amountToDistribute)
                                {
                                    distributionAmount = amountToDistribute;
                                }

                                AR_LedgerDetail paymentDetail = this.GetPaymentDetail(dep);
                                AR_LedgerDetail chargeDetail = proc.GetChargeDetail(dep);

                                AR_Ledger distLedger = AR_Ledger.SyncDistribution(chargeDetail, paymentDetail, SystemGuid.ListCreditType_PatientPaymentType, NeoDate.Today, distributionAmount, tx, batch, true);

                                amountToDistribute -= distributionAmount;
                                remainingUnassignedBalance -= distributionAmount;

                                // Any amount left after the last procedure stays on the deposit
                                // unapplied.
                                if (amountToDistribute <= 0)
                                {
                                    break;
                                }
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the deposit's first credit ledger detail, or null when it has none.
        /// </summary>
        protected AR_LedgerDetail GetPaymentDetail(Deposit deposit)
        {
            IEntityObjectList<AR_LedgerDetail> details = deposit.AR_LedgerDetailDeposit.Find("IsCredit = {0}", true);

            if (details == null || details.Count <= 0)
            {
                return null;
            }

            return details[0];
        }

        /// <summary>
        /// Opens its own object context, apart from the job's, just to read the Chiron partner
        /// record.
        /// </summary>
        protected ChironResponse<ChironPaymentDto_In> GetPaymentForChironAppointment(IDBContext dbContext, Guid appointmentUid)
        {
            using (ObjectContext oc = dbContext.GetObjectContext("GetPaymentForChironAppointment", true))
            {
                ListIntegrationPartner integrationPartner = oc.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerChironUid, ObjectContext.LoadRules.Default);

                if (integrationPartner != null && integrationPartner.Inactive == false && !String.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
                {
                    ChironCredentials creds = new ChironCredentials();
                    XmlSerializer deserializer = new XmlSerializer(typeof(ChironCredentials));

                    using (TextReader reader = new StringReader(integrationPartner.AdditionalOutboundXML))
                    {
                        creds = (ChironCredentials)deserializer.Deserialize(reader);
                    };

                    // TestMode picks the test or production constant; the other endpoints and the
                    // client id and secret come from the stored credentials.
                    ChironRepository chironRepo = new ChironRepository(creds.ClientId, creds.ClientSecret, creds.SSOUrl, creds.NorsaviaUrl, integrationPartner.TestMode ? ChironConstants.NORSAVIA_TEST : ChironConstants.NORSAVIA_PRODUCTION);
                    return chironRepo.GetPayments(appointmentUid.ToString(), 1);
                }
            }
            return null;
        }


    }
}
