/*
 * Runs a patient-payment batch from start to finish. A batch type names its process and
 * configuration classes by assembly-qualified name. A superbill charge of 25 and a staged deposit
 * of 40 are saved alongside a batch detail that selects the deposit. GenerateDetail is then called
 * on the server. The test checks the deposit's unallocated remainder and the single credit line
 * that lands on the procedure.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Batch;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class PatientPaymentAllocationTests
    {
        // A staged patient payment of 40 in a patient-payment batch: running the batch allocates it onto the
        // responsible party's superbill, up to its unassigned balance and the procedure's charge (25), and leaves 15
        // unallocated.
        [Fact]
        public void PaymentBatchAllocatesTheStagedDepositOntoTheResponsiblePartysCharges()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // The static context has to point at the local host before GenerateDetail is
                // called.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                ListBatchProcessType type = new ListBatchProcessTypeFactory(context).CreateObject();
                type.Name = "Patient payments";
                // The handler and its configuration are loaded from these type-name strings, so
                // they must match the assembly's type names exactly.
                type.ProcessAQN = "FrameworkBO.BatchProcessHandlers.PatientPayments.ApplyPatientPayments, FrameworkBO";
                type.ConfigurationAQN = "FrameworkBO.BatchProcessHandlers.Configuration, FrameworkBO";
                Account account = new AccountFactory(context).CreateObject();
                // The deposit below uses the same responsible party, which is how the batch links
                // the payment to this account's superbill.
                account.AccountResponsiblePartyUid = Guid.NewGuid();
                Superbill superbill = new SuperbillFactory(context).CreateObject();
                superbill.AccountUid = account.AccountUid;
                SuperbillProcedure procedure = new SuperbillProcedureFactory(context).CreateObject();
                procedure.SuperbillUid = superbill.SuperbillUid;
                AR_LedgerDetail charge = new AR_LedgerDetailFactory(context).CreateObject();
                charge.SuperbillProcedureUid = procedure.SuperbillProcedureUid;
                charge.Amount = 25m;
                AR_ViewSuperbillAggregate balance = new AR_ViewSuperbillAggregateFactory(context).CreateObject();
                balance.SuperbillUid = superbill.SuperbillUid;
                // The unassigned balance equals the charge, so up to 25 can be applied.
                balance.UnAssignedLiabilityBalance = 25m;
                Deposit deposit = new DepositFactory(context).CreateObject();
                deposit.Amount = 40m;
                deposit.ResponsiblePartyUid = account.AccountResponsiblePartyUid;
                // The deposit's own 40 credit line stages the payment before it is allocated.
                AR_LedgerDetail payment = new AR_LedgerDetailFactory(context).CreateObject();
                payment.DepositUid = deposit.DepositUid;
                payment.IsCredit = true;
                payment.Amount = 40m;
                // The batch is created unsaved in context.
                BatchProcess batch = new BatchProcessCreator().Create(context, type.ListBatchProcessTypeUid, false, "Payments 2", Guid.Empty);
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.BatchProcessUid = batch.BatchProcessUid;
                // The detail points at the deposit through Uid, and Selected makes the batch
                // process it.
                detail.Uid = deposit.DepositUid;
                detail.Selected = true;
                context.SaveChanges();

                new BatchProcessServiceFactory().GenerateDetail(PRMServerContext.Current, batch.BatchProcessUid);

                var after = new ObjectContext();
                // 40 paid minus 25 applied leaves 15.
                Assert.Equal(15m, new DepositFactory(after).FindObject(deposit.DepositUid).UnallocatedAmount);
                // Single also shows that exactly one distribution line was written for the
                // procedure.
                AR_LedgerDetail distribution = new AR_LedgerDetailFactory(after).Find("DepositUid = {0} and SuperbillProcedureUid = {1}", deposit.DepositUid, procedure.SuperbillProcedureUid).Single();
                Assert.True(distribution.IsCredit);
                Assert.Equal(25m, distribution.Amount);
            }
        }
    }
}
