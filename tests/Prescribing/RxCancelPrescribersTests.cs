using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Caching.InMemory;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using AppService.Core.Security;
using AppService.Core.Services.Users;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Users;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// The prescribers offered for an Rx cancel, through the start's container's discontinue/cancel service: an active
    /// provider who may sign prescriptions, has a user row (the sig writer's join to UserPRM), may be written for by the
    /// current user and has a cancel-enabled directory entry.
    /// </summary>
    [Collection("Start")]
    public class RxCancelPrescribersTests
    {
        [Fact]
        public void EachPrescriberWithAUserRowAndACancelEnabledDirectoryEntryIsOffered()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                // Two prescribers with user rows: each is offered (the directory fetch asks for either provider).
                var withUser = NewPrescriber(context, "Clark");
                new UserPRMFactory(context).CreateObject().PersonUid = withUser.PersonUid;
                var secondWithUser = NewPrescriber(context, "Adams");
                new UserPRMFactory(context).CreateObject().PersonUid = secondWithUser.PersonUid;
                var withoutUser = NewPrescriber(context, "Baker");
                context.SaveChanges();

                scope.Initialize(server.RuntimeContext.DBConnection);
                Guid nurse = Guid.NewGuid();
                ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = nurse };
                // The nurse's access control as the security service keeps it (its load procedure is SQL Server's).
                scope.GetService<IDralanoCache>().Add("accessControl:" + nurse, new[] { withUser, secondWithUser, withoutUser }.Select(p => new SecurityAccessControlDto
                {
                    Id = Guid.NewGuid(), ParentId = p.PersonUid, Permission = Permission.DelegatePrescriptionCreate, SecurityMaskNumber = 1
                }).ToList());

                List<Provider> offered = scope.GetService<IRxDiscontinueCancelService>().GetAuthorizedPrescribersThatHaveCancelCapabilities(new ObjectContext());

                Assert.Equal(new[] { secondWithUser.PersonUid, withUser.PersonUid }, offered.Select(p => p.PersonUid));
            }
        }

        static Provider NewPrescriber(ObjectContext context, string lastName)
        {
            var person = new PersonFactory(context).CreateObject();
            person.LastName = lastName;
            var provider = new ProviderFactory(context).CreateObject();
            provider.PersonUid = person.PersonUid;
            provider.ProviderLicense = "EMR";
            provider.CanSignRx = true;
            var directory = new ProviderDirectoryFactory(context).CreateObject();
            directory.ProviderUid = person.PersonUid;
            directory.IsCancelRxEnabled = true;
            return provider;
        }
    }
}
