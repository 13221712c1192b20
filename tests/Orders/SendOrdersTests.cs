/*
 * Checks that a lab order missing the laboratory's order code is refused when a visit's lab orders
 * are sent. A visit is saved with one procedure, code 80061, marked for the laboratory Quest and
 * flagged as having unsent orders. SendOrders is then called through a fresh context. The test
 * expects the named error and a flag that still shows the order as unsent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Core.Models.FND.VisitCheckout;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Orders
{
    /// <summary>
    /// Sending a visit's lab orders through the container's IFndVisitProcedureService: a lab order without the
    /// laboratory's order code stops the send before any order is made (sending the orders themselves queues the stored
    /// procedure hl7GenerateAccessions and needs SQL Server).
    /// </summary>
    [Collection("Start")]
    public class SendOrdersTests
    {
        [Fact]
        public void LabOrderWithoutOrderCodeIsNotSent()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = new PatientFactory(oc).CreateObject().PatientUid;
                // Only the code, the laboratory name and the unsent flag are set on the procedure,
                // so no order code is present for the send to find.
                VisitProcedure lipid = new VisitProcedureFactory(oc).CreateObject();
                lipid.VisitUid = visit.VisitUid;
                lipid.Code = "80061";
                lipid.OrderInfo_LaboratoryName = "Quest";
                // The unsent flag marks the procedure as pending, and the final assertion reads it
                // back to show that the refused send left it pending.
                lipid.OrderInfo_HasUnsentOrders = true;
                oc.SaveChanges();

                // The call gets its own context, and the final check reads the procedure through
                // that same context, so it sees the object as the service left it.
                var work = new ObjectContext();
                // The order list names only the procedure saved above. The null second argument
                // and the true flag are passed as they stand, and the user is a fresh uid with
                // login "nurse".
                var result = scope.GetService<IFndVisitProcedureService>().SendOrders(work, null,
                    new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "nurse" }, visit.VisitUid, true,
                    new List<FndCheckoutOrderDto> { new FndCheckoutOrderDto { VisitProcedureId = lipid.VisitProcedureUid } });

                Assert.False(result.IsSuccess);
                Assert.Equal("Required Laboratory Billing Code Missing", result.GetFirstError());
                Assert.True(work.GetObject<VisitProcedure>(lipid.VisitProcedureUid).OrderInfo_HasUnsentOrders);
            }
        }
    }
}
