using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Auditing;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Security
{
    /// <summary>
    /// A service's audit entry written through the server audit service of the start's container: the write is queued
    /// and disposing the service waits for it; the row keeps the entry's table and row, and an empty workstation
    /// becomes the machine's name.
    /// </summary>
    [Collection("Start")]
    public class ServerAuditTests
    {
        [Fact]
        public void QueuedAuditEntryIsWrittenWithItsRowAndTheMachineAsWorkstation()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            {
                Guid patient = Guid.NewGuid(), user = Guid.NewGuid(), row = Guid.NewGuid();
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(host.RuntimeContext.DBConnection);
                    var service = scope.GetService<IServerAuditService>();
                    service.WriteAudit(new AuditEntryDto { Message = "Notification sent", AuditType = "notification", PatientUid = patient,
                        Changes = "email", UserUid = user, Workstation = "", TableName = "Notification", RowUid = row });
                    ((IDisposable)service).Dispose();
                }

                var audit = Assert.Single(new AuditFactory(new ObjectContext()).Find("PatientUid = {0}", patient));
                Assert.Equal("Notification sent", audit.Description);
                Assert.Equal(Environment.MachineName, audit.Workstation);
                Assert.Equal(user, audit.UserUid);
                Assert.Equal("Notification", audit.TableName);
                Assert.Equal(row, audit.RowPrimaryUid);
            }
        }
    }
}
