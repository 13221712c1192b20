/*
 * Drives the card back-office actions end to end. Each test starts the server, opens a
 * CardProcessorStandIn for account ACCT-1 with token TOKEN-1 and sets PRMServerContext.Current,
 * then seeds the processor and the product's settings, sends client requests, and checks both the
 * answer and the processor's own objects. Send serializes a ClientRequestType, runs
 * CreditCardUtilities.ClientRequest through the sync task client and deserializes the reply, so
 * refusals arrive in ServerResponseType.Error rather than as exceptions. Processor creates the
 * settings that point the product at the processor, and Deposit records the card transaction that
 * ties a deposit to a processor transaction id.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.CreditCard;
using Neo.Core;
using Stubs.CardProcessor;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, which matters because each one
    /// starts the server and overwrites the static PRMServerContext.Current.
    /// </summary>
    [Collection("Start")]
    public class CardBackOfficeTests
    {
        // The back office voids the card payment behind a deposit: the request goes to the server's CreditCardUtilities as
        // the client sends it; the processor (stand-in) is asked for the transaction, finds it open and voids it, and the
        // deposit's recorded card transaction goes.
        [Fact]
        public void VoidOfAnOpenCardPaymentVoidsItAtTheProcessorAndDropsItsHistory()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                // Send and the sync task client reach the started server through this static
                // context, so it is set before any request.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                // The transaction starts at status 0, and the assertion below expects the void to
                // leave it at 3.
                processor.Transactions.Add(new CardTransaction { ID = 5101, MerchID = 1, Amount = 40m, Status = 0, CreatedOn = DateTime.Now, FirstName = "Ann", LastName = "Lee" });
                var context = Processor(processor);
                // Deposit calls SaveChanges on the same context, so the settings created by
                // Processor are stored along with the card transaction record.
                Guid depositUid = Deposit(context, 5101, 40m);

                // The request names only the deposit, so the server can reach transaction 5101
                // only through the record Deposit wrote.
                ServerResponseType response = Send("TransactionVoid", new InputArgumentsType { TransactionVoid = new TransactionVoidRequestType { DepositUid = depositUid.ToString() } });
                Assert.Null(response.Error);
                Assert.Equal(depositUid.ToString(), response.Results.TransactionVoid.DepositUid);
                Assert.Equal(3, processor.Transactions.Single(t => t.ID == 5101).Status);
                // A new context is used so the lookup reads what the server left stored, not the
                // object this test created.
                Assert.Null(new CreditCardTransactionHistoryFactory(new ObjectContext()).FindFirst("DepositUid = {0}", depositUid));
            }
        }

        // The receipt of a deposit's card payment as the client asks for it (by the deposit, with no transaction id): the
        // server finds the payment's transaction from the recorded card transaction, and the processor writes the
        // customer's copy of that transaction.
        [Fact]
        public void ReceiptOfADepositsCardPaymentIsTheCustomersCopyOfItsTransaction()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = Processor(processor);
                // The processing switch is a product parameter keyed by
                // SystemGuid.CreditCardProcessingEnabled. It is created unsaved here and stored by
                // Deposit's SaveChanges.
                ListProductParameter enabled = new ListProductParameterFactory(context).CreateObject(SystemGuid.CreditCardProcessingEnabled);
                enabled.ParameterName = "EasyPay EnableCreditCardProcessing";
                enabled.BoolValue = true;
                processor.Transactions.Add(new CardTransaction { ID = 5401, MerchID = 1, Amount = 40m, CreatedOn = DateTime.Now, CardType = "VISA", AcctMask = "1111", LastName = "Lee" });
                // A second transaction with another amount and card suffix shows that the receipt
                // follows the deposit to 5401 and does not pick just any transaction at the
                // merchant.
                processor.Transactions.Add(new CardTransaction { ID = 5402, MerchID = 1, Amount = 75m, CreatedOn = DateTime.Now, CardType = "VISA", AcctMask = "2222", LastName = "Kim" });
                Guid depositUid = Deposit(context, 5401, 40m);

                // The transaction id argument is 0, so the deposit uid is the only route to the
                // transaction, and "CUST" asks for the customer's copy alone.
                var receipt = SyncTaskManagerClient.StartSyncTaskWithMethod<GetTransactionReceiptResponseType>(PRMServerContext.Current, typeof(CreditCardWindowsSyncTaskWrapper),
                    "GetTransactionReceipt", 0, depositUid, "CUST");

                Assert.Contains("CUSTOMER COPY", receipt.ReceiptHtml);
                Assert.DoesNotContain("MERCHANT COPY", receipt.ReceiptHtml);
                Assert.Contains("TRANSACTION 5401", receipt.ReceiptHtml);
                // The amount prints with two decimals, so 40m appears as 40.00.
                Assert.Contains("AMOUNT 40.00", receipt.ReceiptHtml);
            }
        }

        // An annual consent held at the processor is changed from the back office: the request's expiry, notes and lifetime
        // limit go to the processor, which keeps the consent's party, reference and per-charge limit (the product sends them
        // as "-1"); read back, the card's name and payment type come from its card type, and what the limit leaves counts
        // the consent's charges.
        [Fact]
        public void AnnualConsentChangedThroughTheBackOfficeReadsBackWithItsKeptFieldsAndRemainingLimit()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                // No deposit is recorded in this test, so SaveChanges is called directly to store
                // the settings before any request.
                Processor(processor).SaveChanges();
                string party = Guid.NewGuid().ToString();
                // AddConsent returns the consent with the ID the processor gave it, and that ID is
                // used in every request below.
                CardConsent consent = processor.AddConsent(new CardConsent { MerchID = 1, RPGUID = party, CustomerRefID = "REF-1", CardType = "VISA", AcctMask = "1111", ServiceDescrip = "Dental",
                    StartDate = DateTime.Today.AddDays(-5), EndDate = DateTime.Today.AddYears(1), LimitPerCharge = 100m, LimitLifeTime = 500m });
                // One settled charge of 120 against the consent: once the lifetime limit becomes
                // 800, what remains is 800 - 120 = 680, and NumSettled reads "1".
                processor.Transactions.Add(new CardTransaction { ID = 5201, MerchID = 1, ConsentID = consent.ID, Amount = 120m, Status = 1, CreatedOn = DateTime.Now });

                // The request carries no party, reference or per-charge limit. The notes replace
                // the service description and the lifetime limit becomes 800, while the party,
                // REF-1 and the limit of 100 must survive the change.
                ServerResponseType modified = Send("ModifyConsentAnnual", new InputArgumentsType { ModifyConsentAnnual = new ModifyConsentAnnualRequestType {
                    ConsentId = consent.ID, ExpMonth = 4, ExpYear = 2031, Notes = "Orthodontics", LimitLifeTime = 800m, Email = "ann@example.org", ZipCode = "30301" } });
                var detail = Send("GetConsentAnnualFullDetail", new InputArgumentsType { GetConsentAnnualFullDetail = new GetConsentAnnualFullDetailRequestType { ConsentID = consent.ID } })
                    .Results.GetConsentAnnualFullDetail;

                Assert.Null(modified.Error);
                Assert.Equal(consent.ID, modified.Results.ModifyConsentAnnual.ID);
                Assert.Equal("Orthodontics", detail.ConsentAnnual.ServiceDescrip);
                Assert.Equal(800m, detail.ConsentAnnual.LimitLifeTime);
                Assert.Equal(100m, detail.ConsentAnnual.LimitPerCharge);
                Assert.Equal(party, detail.ConsentAnnual.RPGUID);
                Assert.Equal("REF-1", detail.ConsentAnnual.CustomerRefID);
                // An expiry month of 4 and year of 2031 read back as the first day of that month.
                Assert.Equal(new DateTime(2031, 4, 1), detail.AccountHolder.ExpDate);
                // The VISA card type maps to the name "Visa" and to SystemGuid.PaymentTypeVisa,
                // compared as a string.
                Assert.Equal("Visa", detail.AccountHolder.CardNameDralano);
                Assert.Equal(SystemGuid.PaymentTypeVisa.ToString(), detail.AccountHolder.PaymentTypeUid);
                Assert.Equal(680m, detail.ConsentAnnualStats.RemainingInConsent);
                Assert.Equal("1", detail.ConsentAnnualStats.NumSettled);
            }
        }

        // Recurring consents are found by the account holder's name (a prefix; a quote in the name stays inside the
        // filter's literal) and the one found is cancelled: the processor stops it and its payments still to come.
        [Fact]
        public void RecurringConsentFoundByHolderNameIsCancelledWithItsScheduledPayments()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                Processor(processor).SaveChanges();
                // Both holders' last names start with "O". The prefix O'N matches only O'Neil, and
                // only if the apostrophe reaches the filter as part of the literal.
                CardRecurringConsent oneil = processor.AddRecurringConsent(new CardRecurringConsent { MerchID = 1, AcctHolderLastName = "O'Neil", AcctHolderFirstName = "Ann",
                    CardType = "VISA", StartDate = DateTime.Today.AddDays(3), PaymentAmt = 25m, NumPayments = 4 });
                CardRecurringConsent oliver = processor.AddRecurringConsent(new CardRecurringConsent { MerchID = 1, AcctHolderLastName = "Oliver", CardType = "VISA",
                    StartDate = DateTime.Today.AddDays(3), PaymentAmt = 30m, NumPayments = 2 });

                var found = Send("GetConsentRecurringQuery", new InputArgumentsType { GetConsentRecurringQuery = new GetConsentRecurringQueryRequestType { AccountHolderLastName = "O'N" } })
                    .Results.GetConsentRecurringQuery;
                // Single() fails the test unless the query found exactly one consent, so the
                // cancel depends on the prefix search being exact.
                var cancelled = Send("CancelConsentRecurring", new InputArgumentsType { CancelConsentRecurring = new CancelConsentRecurringRequestType { ConsentID = found.ConsentRecurring.Single().ID } })
                    .Results.CancelConsentRecurring;

                Assert.Equal(1, found.NumRecords);
                Assert.Equal(oneil.ID, found.ConsentRecurring[0].ID);
                // RTotalAmt is the payment amount times the number of payments: 25 × 4 = 100.
                Assert.Equal(100m, found.ConsentRecurring[0].RTotalAmt);
                Assert.True(cancelled.CancelSuccess);
                Assert.Equal(oneil.ID, cancelled.CancelledConsentID);
                // These read the processor's own consent objects, so the cancel shows directly:
                // O'Neil's consent is disabled, every line of its schedule has status "C", and
                // Oliver's consent is untouched.
                Assert.False(oneil.IsEnabled);
                Assert.All(oneil.Schedule, line => Assert.Equal("C", line.RStatus));
                Assert.True(oliver.IsEnabled);
            }
        }

        // A recurring consent's schedule as the back office lists it: the payment the processor has charged shows the
        // deposit it was posted as (from the recorded card transaction), the ones to come none.
        [Fact]
        public void RecurringScheduleShowsThePaidPaymentsDepositAndNoneForThoseToCome()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = Processor(processor);
                // Weekly from seven days ago with three payments gives due dates of a week ago,
                // today and a week ahead.
                CardRecurringConsent consent = processor.AddRecurringConsent(new CardRecurringConsent { MerchID = 1, AcctHolderLastName = "Lee", CardType = "VISA",
                    StartDate = DateTime.Today.AddDays(-7), Period = "WEEKLY", PaymentAmt = 50m, NumPayments = 3 });
                // Processing the payments due up to yesterday charges only the first line, which
                // then carries the TxID that the deposit is recorded against.
                processor.ProcessScheduledPayments(DateTime.Today.AddDays(-1));
                Guid depositUid = Deposit(context, consent.Schedule[0].TxID, 50m);

                var schedule = Send("GetRecurringScheduleQuery", new InputArgumentsType { GetRecurringScheduleQuery = new GetRecurringScheduleQueryRequestType { ConsentID = consent.ID, Status = "ALL" } })
                    .Results.GetRecurringScheduleQuery;

                Assert.Equal(3, schedule.NumRecords);
                // The charged line reads "P" and the two still to come read "S". The second is due
                // today, so processing up to yesterday left it alone.
                Assert.Equal(new[] { "P", "S", "S" }, schedule.RecurringSchedLine.Select(l => l.RStatus));
                Assert.Equal(depositUid.ToString(), schedule.RecurringSchedLine[0].DepositUid);
                Assert.Equal(consent.Schedule[0].TxID.ToString(), schedule.RecurringSchedLine[0].DepositReferenceNumber);
                // A line with no recorded deposit shows the empty guid as text, not null.
                Assert.Equal(Guid.Empty.ToString(), schedule.RecurringSchedLine[1].DepositUid);
                Assert.Equal(DateTime.Today, schedule.RecurringSchedLine[1].DueOn);
            }
        }

        // The chosen open transactions of the practice's merchant are settled as one batch (a credit counts against the
        // sales; another merchant's transaction stays out), and the settlement history of the day lists that batch.
        [Fact]
        public void SelectiveSettlementBatchesTheMerchantsChosenOpenTransactionsAndTheHistoryListsIt()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                Processor(processor).SaveChanges();
                processor.Transactions.Add(new CardTransaction { ID = 5301, MerchID = 1, Amount = 40m, CreatedOn = DateTime.Now });
                processor.Transactions.Add(new CardTransaction { ID = 5302, MerchID = 1, Amount = 60m, CreatedOn = DateTime.Now });
                // 5303 is of type 2 and refers to an earlier transaction; it is a credit of 10
                // that counts against the sales.
                processor.Transactions.Add(new CardTransaction { ID = 5303, MerchID = 1, Amount = 10m, Type = 2, RefTxID = 5299, CreatedOn = DateTime.Now });
                processor.Transactions.Add(new CardTransaction { ID = 5304, MerchID = 2, Amount = 70m, CreatedOn = DateTime.Now });

                // Of the chosen ids, 5304 belongs to merchant 2 and is left out, so the batch
                // holds 5301 and 5303 with a net of 40 - 10 = 30.
                var ids = new[] { 5301, 5303, 5304 }.Select(id => new TransactionIDsRequestType { ID = id }).ToArray();
                var batch = Send("CreateSettlementBatchSelective", new InputArgumentsType { CreateSettlementBatchSelective = new CreateSettlementBatchSelectiveRequestType { NumRecords = 3, TransactionIDs = ids } })
                    .Results.CreateSettlementBatchSelective;
                // The window from yesterday to today covers the batch just created, and "ALL"
                // keeps it whatever its settlement state.
                var history = Send("GetSettlementHistory", new InputArgumentsType { GetSettlementHistory = new GetSettlementHistoryRequestType {
                    BatchSettleStatusName = "ALL", CreatedOnBegin = DateTime.Today.AddDays(-1), CreatedOnEnd = DateTime.Today } }).Results.GetSettlementHistory;

                Assert.Equal(2, batch.BatchTransCount);
                Assert.Equal(30m, batch.BatchNetAmount);
                // RemainingUnsettled counts the merchant's open transactions left out of the
                // batch: only 5302, hence 1.
                Assert.Equal(1m, batch.RemainingUnsettled);
                // Statuses in the order added: 5301 and 5303 are settled (1), while 5302, which
                // was not chosen, and 5304, another merchant's, stay at 0.
                Assert.Equal(new[] { 1, 0, 1, 0 }, processor.Transactions.Select(t => t.Status));
                Assert.Equal(batch.BatchLogID, history.BatchSettleLog.Single().ID);
                Assert.Equal(30m, history.BatchSettleLog[0].BatchAmt);
            }
        }

        // A call the processor refuses is answered with the processor's error and logged: the back office reads the log
        // entry back with the handler, the processor operation and the arguments that failed, and the call it names from the
        // service-call log.
        [Fact]
        public void RefusedProcessorCallIsAnsweredWithItsErrorAndReadBackFromTheErrorLog()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                Processor(processor).SaveChanges();

                // Consent 4242 was never added to the processor, so the processor refuses the
                // cancel, and the server answers with its error instead of throwing.
                ServerResponseType refused = Send("CancelConsentRecurring", new InputArgumentsType { CancelConsentRecurring = new CancelConsentRecurringRequestType { ConsentID = 4242 } });
                // The log row is found by the action name stored in ServiceMethodCall. Its
                // ErrorLogUid and LastServiceCallUid are the keys the two read-back requests need.
                CreditCardErrorLog row = new CreditCardErrorLogFactory(new ObjectContext()).FindFirst("ServiceMethodCall = {0}", "CancelConsentRecurring");
                var log = Send("GetCreditCardErrorLog", new InputArgumentsType { GetCreditCardErrorLog = new GetCreditCardErrorLogRequestType { ErrorLogUid = row.ErrorLogUid.ToString() } })
                    .Results.GetCreditCardErrorLog;

                Assert.Equal("Consent not found", refused.Error.ErrorMessage);
                Assert.Equal("ConsentRecurring", log.CreditCardErrorLog.Single().ModuleName);
                Assert.Equal("ConsentRecurring_Cancel", log.CreditCardErrorLog[0].LastServiceEndPointName);
                // The failing argument is logged as text, so the consent id reads back as "4242".
                Assert.Equal("4242", log.CreditCardErrorLog[0].ModuleInArgs);
                var call = Send("GetCreditCardServiceCall", new InputArgumentsType { GetCreditCardServiceCall = new GetCreditCardServiceCallRequestType { CreditCardServiceCallUid = row.LastServiceCallUid.ToString() } })
                    .Results.GetCreditCardServiceCall.CreditCardServiceCall.Single();
                Assert.Equal("CancelConsentRecurring", call.DralanoEndPointName);
                Assert.Equal("ConsentRecurring_Cancel", call.ServiceEndPointName);
                Assert.Contains("Consent not found", call.ServiceCallOutArgs);
            }
        }


        // An annual consent charged at the merchant the request names (not the settings' merchant 1): the card
        // transaction recorded for the deposit names the merchant that was charged.
        [Fact]
        public void ConsentPaymentAtTheRequestsMerchantIsRecordedAgainstThatMerchant()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = Processor(processor);
                // The switch is created without a name and stored by the SaveChanges below,
                // together with the AR batch.
                new ListProductParameterFactory(context).CreateObject(SystemGuid.CreditCardProcessingEnabled).BoolValue = true;
                ARBatch batch = new ARBatchFactory(context).CreateObject();
                batch.Name = "Card payments";
                // The request's ARBatchUid names this batch, which is saved as open before the
                // payment is sent.
                batch.ARBatchState = ARBatchStateEnum.Open;
                context.SaveChanges();
                string party = Guid.NewGuid().ToString();
                // The consent is held at merchant 2, while Deposit's records and the settings'
                // merchant are 1. The recorded MerchID therefore shows which of the two the server
                // used.
                CardConsent consent = processor.AddConsent(new CardConsent { MerchID = 2, RPGUID = party, CardType = "VISA", AcctMask = "1111",
                    StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddYears(1), CreatedOn = DateTime.Now, LimitPerCharge = 100m, LimitLifeTime = 500m });

                ServerResponseType paid = Send("ConsentAnnualProcessPayment", new InputArgumentsType { ConsentAnnualProcessPayment = new ConsentAnnualProcessPaymentRequestType {
                    AccountResponsiblePartyUid = party, ConsentId = consent.ID, MerchantId = 2, PaymentAmount = 40m, ARBatchUid = batch.ARBatchUid.ToString(),
                    AppointmentUid = Guid.Empty.ToString(), DepositMacroUid = Guid.Empty.ToString(), CardTypeName = "VISA" } });

                Assert.Null(paid.Error);
                Guid depositUid = new Guid(paid.Results.ConsentAnnualProcessPayment.DepositUid);
                // MerchID on the recorded card transaction is a string, so the merchant is
                // compared as "2".
                Assert.Equal("2", new CreditCardTransactionHistoryFactory(new ObjectContext()).FindFirst("DepositUid = {0}", depositUid).MerchID);
            }
        }

        // A consent looked up by its id alone (no responsible party given) is found.
        [Fact]
        public void AnnualConsentLookedUpByItsIdAloneIsFound()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                Processor(processor).SaveChanges();
                // The party uid is random and never sent in the query, so a match can come only
                // from ConsentId.
                CardConsent consent = processor.AddConsent(new CardConsent { MerchID = 1, RPGUID = Guid.NewGuid().ToString(), CardType = "VISA", AcctMask = "1111",
                    StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddYears(1), CreatedOn = DateTime.Now, LimitPerCharge = 100m, LimitLifeTime = 500m });

                var found = Send("ConsentAnnualQueryCustom", new InputArgumentsType { ConsentAnnualQueryCustom = new ConsentAnnualQueryCustomRequestType { ConsentId = consent.ID } })
                    .Results.ConsentAnnualQueryCustom;

                Assert.Equal(1, found.NumRecords);
            }
        }

        // A void while the processor gives no answer (it refuses the practice's login): the charge may still stand, so
        // the deposit's recorded card transaction stays.
        [Fact]
        public void VoidWithoutAnAnswerFromTheProcessorKeepsTheDepositsCardTransaction()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                processor.Transactions.Add(new CardTransaction { ID = 5103, MerchID = 1, Amount = 40m, Status = 0, CreatedOn = DateTime.Now });
                // This context carries TOKEN-2, while the processor was opened with TOKEN-1, so
                // every call the server makes is refused at login.
                var context = new ObjectContext();
                Setting(context, "EasyPay AuthenticateApiCredentialsUri", processor.Url);
                Setting(context, "EasyPay AuthenticateAccountCode", "ACCT-1");
                Setting(context, "EasyPay AuthenticateToken", "TOKEN-2");
                // Deposit's SaveChanges also stores the mismatched token along with the card
                // transaction record.
                Guid depositUid = Deposit(context, 5103, 40m);

                ServerResponseType response = Send("TransactionVoid", new InputArgumentsType { TransactionVoid = new TransactionVoidRequestType { DepositUid = depositUid.ToString() } });

                Assert.NotNull(response.Error);
                // The processor's record is unchanged, and a fresh context still finds the
                // deposit's card transaction.
                Assert.Equal(0, processor.Transactions.Single(t => t.ID == 5103).Status);
                Assert.NotNull(new CreditCardTransactionHistoryFactory(new ObjectContext()).FindFirst("DepositUid = {0}", depositUid));
            }
        }

        // The processor's transactions asked from a begin date on, with no end date: those of the days after it are
        // listed too.
        [Fact]
        public void TransactionsSinceABeginDateIncludeTheLaterDays()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                Processor(processor).SaveChanges();
                processor.Transactions.Add(new CardTransaction { ID = 5104, MerchID = 1, Amount = 40m, CreatedOn = DateTime.Now });
                processor.Transactions.Add(new CardTransaction { ID = 5105, MerchID = 1, Amount = 60m, CreatedOn = DateTime.Now });

                // No CreatedOnEnd is given. Both transactions were made now, after the begin date
                // two days back, so both must be listed.
                var listed = Send("GetTransactions", new InputArgumentsType { GetTransactions = new GetTransactionsRequestType {
                    MerchantId = 1, TxStatusName = "ALL", TxTypeName = "ALL", CreatedOnBegin = DateTime.Today.AddDays(-2) } }).Results.GetTransactions;

                Assert.Equal(2, listed.NumRecords);
            }
        }

        // A recurring consent's schedule asked from a due date on, with no end date: every payment due from then on is
        // listed.
        [Fact]
        public void RecurringScheduleFromADueDateListsEveryLaterPayment()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                Processor(processor).SaveChanges();
                CardRecurringConsent consent = processor.AddRecurringConsent(new CardRecurringConsent { MerchID = 1, AcctHolderLastName = "Lee", CardType = "VISA",
                    StartDate = DateTime.Today, Period = "WEEKLY", PaymentAmt = 50m, NumPayments = 3 });

                // The schedule starts today and runs weekly, so all three due dates (today and the
                // two following weeks) are on or after DueDateStart.
                var schedule = Send("GetRecurringScheduleQuery", new InputArgumentsType { GetRecurringScheduleQuery = new GetRecurringScheduleQueryRequestType {
                    ConsentID = consent.ID, Status = "ALL", DueDateStart = DateTime.Today } }).Results.GetRecurringScheduleQuery;

                Assert.Equal(3, schedule.NumRecords);
            }
        }

        // The service-call history up to an end date lists the calls of that day and none of the day after.
        [Fact]
        public void ServiceCallHistoryUpToAnEndDateLeavesOutTheDayAfter()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = Processor(processor);
                // Two service calls a day apart, each at 10:00 on its own day. With start and end
                // both on the first day, exactly one may be listed, so the end day counts as a
                // whole day and the next day stays out.
                foreach (DateTime day in new[] { new DateTime(2026, 3, 5), new DateTime(2026, 3, 6) })
                {
                    ViewCreditCardServiceCallsAndErrorHistory call = context.CreateObject<ViewCreditCardServiceCallsAndErrorHistory>();
                    call.CreditCardServiceCallUid = Guid.NewGuid();
                    call.SubmitDate = day;
                    call.SubmitDateTime = day.AddHours(10);
                }
                context.SaveChanges();

                var history = Send("GetServiceCallsAndErrorHistory", new InputArgumentsType { GetServiceCallsAndErrorHistory = new GetServiceCallsAndErrorHistoryRequestType {
                    SubmitDateStart = new DateTime(2026, 3, 5), SubmitDateEnd = new DateTime(2026, 3, 5) } }).Results.GetServiceCallsAndErrorHistory;

                Assert.Equal(1, history.NumRecords);
            }
        }
        /// <summary>The card transaction recorded for a deposit posted from a payment at merchant 1 (saved); returns the deposit's uid.</summary>
        private static Guid Deposit(ObjectContext context, int txId, decimal amount)
        {
            // MerchID is stored as the text "1". SaveChanges also stores anything else left
            // unsaved in the same context, such as the settings from Processor.
            CreditCardTransactionHistory history = new CreditCardTransactionHistoryFactory(context).CreateObject();
            history.DepositUid = Guid.NewGuid();
            history.TxID = txId;
            history.MerchID = "1";
            history.PaymentAmount = amount;
            context.SaveChanges();
            return history.DepositUid;
        }

        /// <summary>A new context whose settings point the product at the processor (stand-in).</summary>
        private static ObjectContext Processor(CardProcessorStandIn processor)
        {
            // The settings are created but not saved; callers store them with SaveChanges or
            // through Deposit.
            var context = new ObjectContext();
            Setting(context, "EasyPay AuthenticateApiCredentialsUri", processor.Url);
            Setting(context, "EasyPay AuthenticateAccountCode", "ACCT-1");
            Setting(context, "EasyPay AuthenticateToken", "TOKEN-1");
            return context;
        }

        /// <summary>A back-office request as the client sends it, to the server's CreditCardUtilities through the sync task.</summary>
        private static ServerResponseType Send(string action, InputArgumentsType arguments)
        {
            var request = new ClientRequestType { ActionName = action, InputArguments = arguments };
            // The request goes as XML text, as the client sends it, and the reply is the
            // response's XML.
            string reply = SyncTaskManagerClient.StartSyncTaskWithMethod<string>(PRMServerContext.Current, typeof(CreditCardUtilities), "ClientRequest", Xml(request));
            return (ServerResponseType)new XmlSerializer(typeof(ServerResponseType)).Deserialize(new StringReader(reply));
        }

        /// <summary>
        /// Creates one unsaved product parameter with the given name and string value. It is
        /// internal so the consent batch tests can write the same settings.
        /// </summary>
        internal static void Setting(ObjectContext context, string name, string value)
        {
            ListProductParameter parameter = new ListProductParameterFactory(context).CreateObject();
            parameter.ParameterName = name;
            parameter.StringValue = value;
        }

        private static string Xml(object value)
        {
            var writer = new StringWriter();
            // The serializer is built for the runtime type of value, so each request type is
            // written with its own root element.
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            return writer.ToString();
        }
    }
}
