/*
 * Sends a visit medication to the integration hub started in the test and inspects what arrived.
 * The setup builds the chain the export walks: medication to SIG and to visit, then to patient,
 * person, main account and account periods, plus a test-mode integration partner whose outbound
 * options point at the hub. After GetRxDocumentsAsync runs, the last export the hub recorded is
 * converted from JSON to XML. It is checked for the drug fields and for exactly one account
 * period, the one covering today.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using cyviRix.FrameworkBO.Services.RxCoupon.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Resources
{
    /// <summary>
    /// Drug savings offers: the medication goes to the integration hub (stand-in) exported in the RXCouponService format
    /// of the embedded InterfaceExport.xml, with the drug and, through the visit's patient, the account's current period.
    /// </summary>
    [Collection("Start")]
    public class RxCouponExportResourceTests
    {
        [Fact]
        public void TheMedicationGoesOutInTheCouponExportFormatWithTheAccountsCurrentPeriod()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerRxCouponUid);
                partner.TestMode = true;
                // The hub's Url goes into this options attribute, and every assertion on
                // hub.RxCouponExports depends on the export reaching it.
                partner.AdditionalOutboundXML = "<options norsaviaTestBaseUrl=\"" + hub.Url + "\" portalTestBaseUrl=\"http://127.0.0.1/\" />";
                new PracticeSettingsFactory(context).CreateObject();
                var account = new AccountFactory(context).CreateObject();
                // Two periods are set up: the first ended a year ago, and the second runs from a
                // year ago to a year ahead. Only the second covers today, so the export must leave
                // the first out.
                var expired = context.CreateObject<AccountPeriod>();
                expired.AccountUid = account.AccountUid;
                expired.EffectiveDate = DateTime.Today.AddYears(-2);
                expired.ExpirationDate = DateTime.Today.AddYears(-1);
                var current = context.CreateObject<AccountPeriod>();
                current.AccountUid = account.AccountUid;
                current.EffectiveDate = DateTime.Today.AddYears(-1);
                current.ExpirationDate = DateTime.Today.AddYears(1);
                var person = new PersonFactory(context).CreateObject();
                // The period is reached through the person's main account, not the visit's own
                // AccountUid.
                person.MainAccountUid = account.AccountUid;
                var patient = new PatientFactory(context).CreateObject();
                patient.PersonUid = person.PersonUid;
                var provider = new ProviderFactory(context).CreateObject();
                provider.NPI = "1234567893";
                var visit = new VisitFactory(context).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.AccountUid = account.AccountUid;
                visit.ProviderUid = provider.ProviderUid;
                var sig = new MedicationSIGFactory(context).CreateObject();
                sig.RXNORMCode = "197361";
                var medication = new RelVisitMedicationFactory(context).CreateObject();
                medication.VisitUid = visit.VisitUid;
                medication.MedicationSIGUid = sig.MedicationSIGUid;
                // One save commits the whole graph, and the service reads it through a new
                // context.
                context.SaveChanges();

                var service = server.Container.GetInstance<IRxCouponService>();
                // .Result blocks until the async call finishes.
                var response = service.GetRxDocumentsAsync(new ObjectContext(), medication.RelVisitMedicationUid, "admin").Result;

                // No documents are available for this medication, yet the hub still records the
                // exports.
                Assert.False(response.IsAvailable);
                // The hub records two exports for this one call, and only the last is inspected.
                Assert.Equal(2, hub.RxCouponExports.Count);
                // DeserializeXmlNode turns the JSON body into an XmlDocument whose root is the
                // JSON's single top-level property.
                XmlDocument export = JsonConvert.DeserializeXmlNode(hub.RxCouponExports.Last());
                Assert.Equal("RXCouponService", export.DocumentElement.Name);
                Assert.Equal(sig.MedicationSIGUid.ToString(), export.SelectSingleNode("/RXCouponService/RelVisitMedication/MedicationSIG/@MedicationSIGUid").Value);
                Assert.Equal("197361", export.SelectSingleNode("/RXCouponService/RelVisitMedication/MedicationSIG/@RXNORMCode").Value);
                // The XPath follows Visit/Patient/Person/Account, and the one-element expected
                // array fails if the expired period appears as well.
                var periods = export.SelectNodes("/RXCouponService/RelVisitMedication/Visit/Patient/Person/Account/AccountPeriod/@AccountPeriodUid");
                Assert.Equal(new[] { current.AccountPeriodUid.ToString() }, periods.Cast<XmlNode>().Select(n => n.Value));
            }
        }
    }
}
