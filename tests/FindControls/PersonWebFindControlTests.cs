/*
 * Drives FcPersonWebService through the container's IFindControlServiceFactory. Each test first
 * adds a behaviour row with id "PersonWebs" naming that service type, which is what the factory
 * uses to pick a service for an id and token type. Each test then saves its person data and asks
 * the factory for the service with the User token type. One test updates a saved login with a DTO
 * that carries no password. The other reads a person who has no PersonWeb row at all.
 */
using System;
using System.IO;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Tests.Host;
using FrameworkBO.Server.FindControl;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FrameworkBO.Tests.FindControls
{
    /// <summary>
    /// The web-user find control (FcPersonWebService) saves a person's web login: an update that sends no new password
    /// keeps the stored password hash, and opening a person who has none offers a new one named by their e-mail.
    /// </summary>
    [Collection("Start")]
    public class PersonWebFindControlTests
    {
        [Fact]
        public void UpdatingAWebUserWithoutANewPasswordKeepsTheStoredPassword()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                // The row goes into the same context as the person, so a single SaveChanges
                // persists both.
                FindControlBehaviorRows.Add<FcPersonWebService>(context, "PersonWebs", "Web Users", nameof(PersonWeb), nameof(PersonWeb.PersonUid), nameof(PersonWeb.UserName));
                var person = new PersonFactory(context).CreateObject(Guid.NewGuid());
                var web = new PersonWebFactory(context).CreateObject(person.PersonUid);
                web.UserName = "jdoe";
                // This is a stored hash value, not plain text; the update below must leave it
                // exactly as saved.
                web.Password = "5B471832015FA1C0345C6DCA049587F81D97175B";
                web.ExpirationDate = new DateTime(2030, 1, 1);
                context.SaveChanges();

                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "PersonWebs", TokenType.User);
                // The DTO sets no Password and changes only the user name. JObject.FromObject
                // turns it into the JSON object that UpdateItem takes.
                var dto = new FcPersonWebDto { PersonUid = person.PersonUid, UserName = "john.doe", ExpirationDate = new DateTime(2030, 1, 1), PatientWebAccess = true };
                Assert.True(service.UpdateItem(new ObjectContext(), web.PersonUid, JObject.FromObject(dto)).IsSuccess);

                var read = new PersonWebFactory(new ObjectContext()).FindObject(web.PersonUid);
                Assert.Equal("john.doe", read.UserName);
                // The hash is unchanged even though the update sent no password at all.
                Assert.Equal("5B471832015FA1C0345C6DCA049587F81D97175B", read.Password);
            }
        }

        [Fact]
        public void OpeningAPersonWithoutAWebLoginOffersOneNamedByTheirEmail()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                FindControlBehaviorRows.Add<FcPersonWebService>(context, "PersonWebs", "Web Users", nameof(PersonWeb), nameof(PersonWeb.PersonUid), nameof(PersonWeb.UserName));
                var person = new PersonFactory(context).CreateObject(Guid.NewGuid());
                person.Name = "John Doe";
                person.Email1 = "jdoe@example.com";
                // Only the person is saved; no PersonWeb row exists for them.
                context.SaveChanges();

                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "PersonWebs", TokenType.User);
                // GetItem gives back a JSON object for the person, read here through .Result.
                var item = service.GetItem(new ObjectContext(), person.PersonUid).Result;

                // With no login stored, the offered user name is the person's e-mail, and
                // PersonWebExists is false.
                Assert.Equal("jdoe@example.com", (string)item["UserName"]);
                Assert.False((bool)item["PersonWebExists"]);
            }
        }
    }
}
