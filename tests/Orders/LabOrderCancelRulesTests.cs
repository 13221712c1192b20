/*
 * Checks the lab-order status rules end to end. A server host is started so its container supplies
 * the checker. Five orders, one for each state, are saved in one context. Each is then found again
 * by uid through a second context, so the checker only sees what SaveChanges stored. Order is the
 * helper that sets the three fields the rules read.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.FNC;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Orders
{
    /// <summary>
    /// The lab-order cancel rules (IObservationOrderStatusChecker from the start's container): an order may be removed
    /// until it has results, is accessioned at the lab or is cancelled; only a lab that allows it takes cancel requests.
    /// </summary>
    [Collection("Start")]
    public class LabOrderCancelRulesTests
    {
        [Fact]
        public void AnOrderIsRemovableUntilItHasResultsOrIsAccessionedOrCancelled()
        {
            // Every context, save and container lookup sits inside this block, so all of them run
            // while the host is up.
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListLaboratory lab = new ListLaboratoryFactory(context).CreateObject();
                lab.AllowCancelOrders = true;
                ObservationOrder fresh = Order(context, 1, null, lab.LaboratoryUid);
                // Status 2 with no accession number is the shipped-but-not-accessioned case. Its
                // empty laboratory uid is also what makes DoesLabAllowCancelOrders false for it
                // below.
                ObservationOrder sentOnly = Order(context, 2, null, Guid.Empty);
                // Same status as sentOnly, but with an accession number, so only the accession
                // number separates a removable order from a non-removable one.
                ObservationOrder accessioned = Order(context, 2, "A-100", lab.LaboratoryUid);
                ObservationOrder cancelled = Order(context, 0, null, lab.LaboratoryUid);
                // Status 0 alone would leave the order removable, as fresh shows with status 1.
                // Only the cancelled result status marks this one.
                cancelled.ObservationOrderResultStatusUid = ObservationOrder.LIST_OBSERVATION_ORDER_RESULT_STATUS_CANCELLED;
                ObservationOrder resulted = Order(context, 0, null, lab.LaboratoryUid);
                // One ObservationValue pointing at the order is all that gives it results; its
                // status stays 0.
                new ObservationValueFactory(context).CreateObject().ObservationOrderUid = resulted.ObservationOrderUid;
                context.SaveChanges();

                var checker = server.Container.GetInstance<IObservationOrderStatusChecker>();
                var reader = new ObjectContext();
                // Each call builds a new factory on the reader context and looks the order up by
                // uid, so the checker gets the stored row rather than the object built above.
                Func<ObservationOrder, ObservationOrder> read = o => new ObservationOrderFactory(reader).FindObject(o.ObservationOrderUid);

                Assert.True(checker.CanRemove(read(fresh)));
                Assert.True(checker.CanRemove(read(sentOnly)));
                Assert.False(checker.CanRemove(read(accessioned)));
                Assert.False(checker.CanRemove(read(cancelled)));
                Assert.False(checker.CanRemove(read(resulted)));
                Assert.True(checker.HasShipped(read(sentOnly)));
                Assert.False(checker.HasShipped(read(fresh)));
                Assert.True(checker.DoesLabAllowCancelOrders(read(fresh)));
                Assert.False(checker.DoesLabAllowCancelOrders(read(sentOnly)));
            }
        }

        /// <summary>
        /// Creates the order in the caller's context without saving, so one SaveChanges in the test
        /// stores all the orders together.
        /// </summary>
        static ObservationOrder Order(ObjectContext context, int resultStatus, string accession, Guid laboratoryUid)
        {
            ObservationOrder order = new ObservationOrderFactory(context).CreateObject();
            order.ResultStatusID = resultStatus;
            order.CyvirixAccessionNumber = accession;
            order.LaboratoryUid = laboratoryUid;
            return order;
        }
    }
}
