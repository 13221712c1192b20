/*
 * Sets up a practice, an HL7 configuration pointing at the hub, and a FAX configuration owned by a
 * partner, plus a product parameter of 4 keyed by the FAX configuration's uid. It then runs
 * CreateMailboxes through the composition root's integration partner service. The configuration is
 * read back in a new context, and each result the service should leave behind is checked, ending
 * with a message sent for that configuration.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.IntegrationPartner;
using cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Mailboxes for an integration partner, made through the start's container: each of the partner's transmission
    /// configurations gets a mailbox registered at the hub (the registration goes out through the HL7 configuration)
    /// and keeps its name and user; its creation attempts are reset; messages from it are then taken by the hub.
    /// </summary>
    [Collection("Start")]
    public class IntegrationPartnerMailboxTests
    {
        [Fact]
        public void PartnersConfigurationGetsARegisteredMailbox()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                var practice = new PracticeSettingsFactory(context).CreateObject();
                practice.Name = "Main Street Clinic";
                var registration = new TransmissionConfigurationFactory(context).CreateObject();
                registration.TransmissionType = "HL7";
                registration.DralanoVaultURL = hub.Url;
                var partner = new ListIntegrationPartnerFactory(context).CreateObject();
                var fax = new TransmissionConfigurationFactory(context).CreateObject();
                fax.TransmissionType = "FAX";
                fax.IntegrationPartner = partner;
                fax.NorsaviaMachineID = "Fax";
                fax.DralanoVaultURL = hub.Url;
                fax.DralanoVaultSyncURL = hub.Url;
                // The parameter is created with the FAX configuration's uid as its own key, so it
                // is this configuration's attempt count that should go from 4 back to 0.
                var attempts = new ListProductParameterFactory(context).CreateObject(fax.TransmissionConfigurationUid);
                attempts.IntegerValue = 4;
                context.SaveChanges();

                // The composition root is disposed before the checks, so every assertion reads
                // what the service saved to the database.
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(host.RuntimeContext.DBConnection);
                    scope.GetService<IIntegrationPartnerService>().CreateMailboxes(new CreateMailboxArgs { IntegrationPartnerUid = partner.IntegrationPartnerUid });
                }

                var reader = new ObjectContext();
                var configured = new TransmissionConfigurationFactory(reader).FindObject(fax.TransmissionConfigurationUid);
                // The client id must end with an underscore followed by the uid of the one
                // PracticeSettings row saved above.
                Assert.EndsWith("_" + practice.PracticeSettingsUid, configured.NorsaviaClientID);
                Assert.False(string.IsNullOrEmpty(configured.NorsaviaUsername));
                Assert.Equal(0, new ListProductParameterFactory(reader).FindObject(fax.TransmissionConfigurationUid).IntegerValue);
                // The send uses the configuration's stored mailbox fields. The hub records exactly
                // one vault message, carrying the client id assigned by CreateMailboxes.
                Assert.True(NorsaviaUtil.SendNorsaviaMessageFromSyncTask(host.RuntimeContext.DBConnection, "<fax/>", "FAX", fax.TransmissionConfigurationUid));
                Assert.Equal(configured.NorsaviaClientID, Assert.Single(hub.VaultMessages).NorsaviaClientId);
            }
        }
    }
}
