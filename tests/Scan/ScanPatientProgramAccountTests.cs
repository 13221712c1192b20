/*
 * Drives the patient-program find control through the app server's find-control factory. The test
 * registers a behavior row that ties the name ScanPatientPrograms to FcPatientProgramService and
 * the ListPatientProgram table. It then saves a program linked to the first two of three persons
 * and updates the item twice through UpdateItem with a JSON DTO. The first update lists the last
 * two persons, so the first loses its link and the third gains one along with facility-portal web
 * access. The second update sends an empty list and must leave no links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

namespace FrameworkBO.Tests.Scan
{
    /// <summary>
    /// The patient-program find control (FcPatientProgramService, named by its behavior row and made by the start's
    /// find-control factory) keeps the program's portal persons through the facility-portal program service: a person
    /// added gets portal access and a link, one left out loses the link, an empty list removes them all.
    /// </summary>
    [Collection("Start")]
    public class ScanPatientProgramAccountTests
    {
        [Fact]
        public void SavingAProgramLinksAddedPersonsWithPortalAccessAndUnlinksTheOthers()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The composition root needs the host's database connection before any service is
                // resolved from it.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                // The arguments are the behavior name, display name, business object, key column
                // and display-name column.
                FindControlBehaviorRows.Add<FcPatientProgramService>(context, "ScanPatientPrograms", "Patient Programs", nameof(ListPatientProgram), nameof(ListPatientProgram.PatientProgramUid), nameof(ListPatientProgram.Name));
                var program = new ListPatientProgramFactory(context).CreateObject(Guid.NewGuid());
                program.Name = "Cardiac rehab";
                // Of the three persons, the first two are linked now; the update then keeps the
                // second, adds the third and drops the first.
                Guid[] persons = Enumerable.Range(0, 3).Select(i => new PersonFactory(context).CreateObject(Guid.NewGuid()).PersonUid).ToArray();
                foreach (Guid person in persons.Take(2))
                {
                    var link = new RelPatientProgramPersonWebFactory(context).CreateObject();
                    link.PersonUid = person;
                    link.PatientProgramUid = program.PatientProgramUid;
                }
                context.SaveChanges();

                // Get finds the service by the behavior name registered above.
                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "ScanPatientPrograms", TokenType.User);
                var dto = new FcPatientProgramDto
                {
                    Name = "Cardiac rehab", Color = "#00FF00",
                    RelPatientProgramPersonWeb = persons.Skip(1).Select(p => new FcRelPatientProgramPersonWebDto { PersonUid = p }).ToList()
                };
                // The DTO goes in as a JObject, and IsSuccess must hold before the stored links
                // are checked.
                Assert.True(service.UpdateItem(new ObjectContext(), program.PatientProgramUid, JObject.FromObject(dto)).IsSuccess);

                var check = new ObjectContext();
                // Both sides are sorted, so only the set of linked persons matters, not the order
                // the rows come back in.
                Assert.Equal(persons.Skip(1).OrderBy(p => p), new RelPatientProgramPersonWebFactory(check)
                    .Find("PatientProgramUid = {0}", program.PatientProgramUid).Select(l => l.PersonUid).OrderBy(p => p));
                // persons[2] had no link before, and adding it also turns on its
                // FacilityPortalWebAccess.
                Assert.True(new PersonWebFactory(check).FindObject(persons[2]).FacilityPortalWebAccess);

                // Sending an empty list must remove every remaining link of the program.
                dto.RelPatientProgramPersonWeb = new List<FcRelPatientProgramPersonWebDto>();
                Assert.True(service.UpdateItem(new ObjectContext(), program.PatientProgramUid, JObject.FromObject(dto)).IsSuccess);
                Assert.Empty(new RelPatientProgramPersonWebFactory(new ObjectContext()).Find("PatientProgramUid = {0}", program.PatientProgramUid));
            }
        }
    }
}
