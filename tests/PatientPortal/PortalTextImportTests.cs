using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Util.Importing;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.InteliChart.Interfaces;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's import from a text file, resolved from the start's container: each JSON file of the folder names the
    /// update importer that takes its content; a demographics update for a patient of this practice becomes a portal
    /// input message for the patient, and an update for another practice is refused; the folder is emptied. Nothing in
    /// the server calls the importer, whose service has no licence check of its own; no portal licence is made.
    /// </summary>
    [Collection("Start")]
    public class PortalTextImportTests
    {
        [Fact]
        public void DemographicsUpdateFileBecomesThePatientsPortalMessage()
        {
            var folder = Path.Combine(Path.GetTempPath(), "h51-icimport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var server = ServerHost.Start(TextWriter.Null))
                {
                    var context = new ObjectContext();
                    var practice = new PracticeSettingsFactory(context).CreateObject();
                    var patient = new PatientFactory(context).CreateObject();
                    patient.PersonUid = patient.PatientUid;
                    var routing = new Guid("0D7C1F20-E33D-47F7-ABB1-4BA8A68A3D46");
                    context.CreateObject<ListProductParameter>(routing).XMLValue = "<PremiumPatientPortalMessageRouting RouteBy=\"ServiceSite\"/>";
                    context.SaveChanges();
                    Func<string, string> update = practiceId => new JObject(
                        new JProperty("MessageUpdateImporterName", "DemographicUpdateImporter"),
                        new JProperty("Content", new JObject(
                            new JProperty("VendorPracticeId", practiceId),
                            new JProperty("VendorPersonId", patient.PersonUid.ToString()),
                            new JProperty("Demographics", JObject.Parse("{\"Id\":{\"EncryptedValue\":\"D-3301\"},\"LastName\":\"Ortega\"}"))).ToString())).ToString();
                    File.WriteAllText(Path.Combine(folder, "1.json"), update(practice.PracticeSettingsUid.ToString()));
                    File.WriteAllText(Path.Combine(folder, "2.json"), update(Guid.NewGuid().ToString()));

                    using (var scope = new AppServerCompositionRoot())
                    {
                        scope.Initialize(server.RuntimeContext.DBConnection);
                        var result = scope.GetService<IIcMessageImporter>().Import(new TextFileImportConfig { ImportEnabled = true, Path = folder });
                        Assert.Equal((2, 1), result);
                    }

                    var message = Assert.Single(new MessageFactory(new ObjectContext()).Find("PersonUid = {0}", patient.PersonUid));
                    Assert.Equal(SystemGuid.PremiumPortalDemographicsSubType, message.MessageSubTypeUid);
                    Assert.Empty(Directory.GetFiles(folder, "*.json"));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
