using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.Telehealth;
using Xunit;

namespace FrameworkBO.Tests.Telehealth
{
    /// <summary>
    /// Telehealth (the practice's registration, encounters, their messages and payment links, and the invitations to a
    /// call, the InviteToCallService) is behind the telehealth licence, asset 550027 of the customer licence, which the
    /// client asks the server's telehealth configuration for before any telehealth work. No licence is made here: the
    /// check refuses, and the visits begin behind it, through the service the server's composition root hands out, as
    /// the client calls it once the check has passed: the practice registers with the telehealth service (product
    /// parameter TelehealthServerUrl) and keeps the API key it gets; an appointment is then sent as an encounter for the
    /// patient, and cancelled; before registering there is no key and nothing is sent.
    /// </summary>
    [Collection("Start")]
    public class TelehealthTests
    {
        [Fact]
        public void TheRegisteredPracticeSendsAndCancelsTheAppointmentsEncounter()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var telehealth = new TelehealthStandIn())
            {
                var context = new ObjectContext();
                ListProductParameter.SetParameterValue(context, "TelehealthServerUrl", telehealth.BaseUrl.TrimEnd('/'));
                ListProductParameter.SetParameterValue(context, "RegistrationCustomerNumber", "C-1001");
                var settings = new PracticeSettingsFactory(context).CreateObject();
                settings.Name = "Lakeside Clinic";
                settings.MainPhone.PhoneNumber = "5551234567";
                var person = new PersonFactory(context).CreateObject();
                person.FirstName = "Nora";
                person.LastName = "Quinn";
                person.Birthdate = new NeoDate(new DateTime(1975, 6, 2));
                person.Address1.Zip = "43004";
                var patient = new PatientFactory(context).CreateObject();
                patient.PersonUid = person.PersonUid;
                var appointment = new AppointmentFactory(context).CreateObject();
                appointment.PatientUid = patient.PatientUid;
                appointment.StartDateTime = DateTime.Today.AddDays(1).AddHours(9);
                context.SaveChanges();
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var service = scope.GetService<IDralerexTelehealthService>();

                    Assert.True(service.SendTelehealthAppointment(new ObjectContext(), appointment.AppointmentUid).IsFailure);
                    Assert.Empty(telehealth.Encounters);

                    Assert.True(service.RefreshClientRegistration(new ObjectContext()));
                    Assert.Equal(telehealth.ApiKeys["C-1001"], ListProductParameter.GetParameterValue<string>(new ObjectContext(), "TelehealthApiKey"));
                    var sent = service.SendTelehealthAppointment(new ObjectContext(), appointment.AppointmentUid);

                    Assert.True(sent.IsSuccess, sent.GetFirstError());
                    var encounter = telehealth.Encounters[appointment.AppointmentUid.ToString()];
                    Assert.Contains("room/" + appointment.AppointmentUid, sent.Result);
                    Assert.Equal("Quinn", encounter.Body.Element("Participant").Element("LastName").Value);
                    Assert.Equal("43004", encounter.Body.Element("Participant").Element("ZipCode").Value);
                    Assert.True(service.SendTelehealthAppointmentCancel(new ObjectContext(), appointment.AppointmentUid).IsSuccess);
                    Assert.True(encounter.Canceled);
                }
            }
        }

        [Fact]
        public void TelehealthIsRefusedWithoutTheLicenceEvenForAProviderHoldingASeat()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var licence = new ListProductParameterFactory(context).CreateObject();
                licence.ParameterName = "RegistrationCustomerLicense";
                licence.XMLValue = "<License/>";
                var provider = new ProviderFactory(context).CreateObject();
                provider.IsLicensedForTelehealth = true;
                context.SaveChanges();

                var telehealth = scope.GetService<IDralerexTelehealthConfigService>();
                Assert.False(telehealth.IsTelehealthLicensed(new ObjectContext()));
                Assert.Equal(0, telehealth.GetTelehealthLicenseCount(new ObjectContext()));
                Assert.False(telehealth.IsLicenseAvailable(new ObjectContext(), provider.ProviderUid));
            }
        }
    }
}
