/*
 * Stores the notification partner with consent required and one provider opted out in its outbound
 * XML settings, plus one agreeing and one refusing patient consent. It then asks the container's
 * service whether alerts are active for several patient and provider pairs, and only the
 * consenting patient with an ordinary provider gets true.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Services.DrFirst;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// DrFirst prescription text alerts through the start's container: they are on for a patient only with an
    /// active notification partner, a provider that is set and not opted out, and the patient's consent where
    /// the partner requires it.
    /// </summary>
    [Collection("Start")]
    public class PatientRxNotificationTests
    {
        [Fact]
        public void AlertsNeedAProviderNotOptedOutAndThePatientsConsent()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            {
                // Only optedOut is named in the partner settings, and only agreed and refused get
                // consent rows; provider and the patient made inline have no stored data at all.
                Guid provider = Guid.NewGuid(), optedOut = Guid.NewGuid(), agreed = Guid.NewGuid(), refused = Guid.NewGuid();
                var context = new ObjectContext();
                var partner = context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerPatientRxNotificationUid);
                partner.ConsentRequired = true;
                // The opt-out list names the provider by its Guid in a Provider element.
                partner.AdditionalOutboundXML = "<settings><ProviderOptOut><Provider Guid=\"" + optedOut + "\"/></ProviderOptOut></settings>";
                AddConsent(context, agreed, true);
                AddConsent(context, refused, false);
                context.SaveChanges();

                var service = host.Container.GetInstance<IPatientRxNotificationService>();
                var oc = new ObjectContext();
                Assert.True(service.PatientRxNotificationIsActive(oc, agreed, provider));
                Assert.False(service.PatientRxNotificationIsActive(oc, agreed, optedOut));
                // Guid.Empty as provider counts as no provider set, so even a consenting patient
                // is refused.
                Assert.False(service.PatientRxNotificationIsActive(oc, agreed, Guid.Empty));
                // Clears the service's consent cache so the remaining checks do not depend on what
                // the calls above left in it.
                service.ClearPatientConsentObtainedCache();
                Assert.False(service.PatientRxNotificationIsActive(oc, refused, provider));
                // A patient with no consent row is refused because the partner requires consent.
                Assert.False(service.PatientRxNotificationIsActive(oc, Guid.NewGuid(), provider));
            }
        }

        static void AddConsent(ObjectContext context, Guid patient, bool agreed)
        {
            var consent = new RelHL7PartnerPatientConsentFactory(context).CreateObject();
            consent.IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerPatientRxNotificationUid;
            consent.PatientUid = patient;
            consent.ConsentAgreed = agreed;
        }
    }
}
