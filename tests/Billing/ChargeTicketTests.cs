/*
 * Saves a clinic financial center that holds two random ticket uids, a provider and a patient each
 * backed by a named person, and a visit joining them. It then asks the container's
 * IChargeTicketRepository for the visit's ticket info once per ticket type, each call in a fresh
 * context, and compares the returned ids, flags and names.
 */
using System;
using System.IO;
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.Security;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.ChargeTicket;
using cyviRix.FrameworkBO.Interfaces.ChargeTicket;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// The charge ticket of a visit: the visit provider's clinic center names a services-performed and a
    /// services-ordered ticket, and the ticket type asked for picks one.
    /// </summary>
    [Collection("Start")]
    public class ChargeTicketTests
    {
        [Fact]
        public void VisitChargeTicketIsTheClinicCentersTicketOfTheTypeAskedFor()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                FinancialCenter clinic = new FinancialCenterFactory(oc).CreateObject();
                // No charge ticket rows are created. The returned ids can only be these uids, read
                // from the center.
                clinic.ChargeTicketSPUid = Guid.NewGuid();
                clinic.ChargeTicketSOUid = Guid.NewGuid();
                Person doctor = new PersonFactory(oc).CreateObject();
                doctor.FullName = "Grey, Meredith";
                Provider provider = new ProviderFactory(oc).CreateObject();
                provider.PersonUid = doctor.PersonUid;
                // The visit reaches the center only through this link from its provider.
                provider.ClinicCenterUid = clinic.FinancialCenterUid;
                Person person = new PersonFactory(oc).CreateObject();
                person.FullName = "Lee, Sam";
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.ProviderUid = provider.ProviderUid;
                oc.SaveChanges();

                // The repository comes from the host's own container, not from a separate
                // composition root.
                var repository = server.Container.GetInstance<IChargeTicketRepository>();
                // The user carries only a new uid, which is enough for the repository call here.
                var user = new CurrentUserDto { UserUid = Guid.NewGuid() };
                ChargeTicketInfo performed = repository.GetChargeTicketInfo(new ObjectContext(), user, visit.VisitUid,
                    ChargeTicketCategoryDetail.ChargeTicketType.ServicePerformed, TokenType.User);
                ChargeTicketInfo ordered = repository.GetChargeTicketInfo(new ObjectContext(), user, visit.VisitUid,
                    ChargeTicketCategoryDetail.ChargeTicketType.ServiceOrder, TokenType.User);

                Assert.Equal(clinic.ChargeTicketSPUid, performed.Id);
                // IsPerformed follows the ticket type asked for: true for ServicePerformed, false
                // for ServiceOrder.
                Assert.True(performed.IsPerformed);
                Assert.Equal(clinic.ChargeTicketSOUid, ordered.Id);
                Assert.False(ordered.IsPerformed);
                // Both names are returned exactly as stored on the persons, in the "Last, First"
                // form they were saved with.
                Assert.Equal("Grey, Meredith", performed.ProviderName);
                Assert.Equal("Lee, Sam", performed.PatientName);
            }
        }
    }
}
