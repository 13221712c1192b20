using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Polling;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// Acknowledging a patient's demographics update from the portal through the start's container: each part of the
    /// update that carries the portal's id (the person, each address, phone and email) is queued as a chart update
    /// action for the portal's task processor; parts without an id are skipped. The inbound job runner calls it behind
    /// the portal's job gate (licence asset 540074), which stays in force: nothing here passes it.
    /// </summary>
    [Collection("Start")]
    public class PortalPollAcknowledgementTests
    {
        [Fact]
        public void AcceptedDemographicsQueueOneActionPerIdentifiedPart()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var update = new DemographicsUpdateDto
                {
                    Demographics = new DemographicsUpdateDto.PersonVersion { Id = new DemographicsUpdateDto.SecureId { EncryptedValue = "person-1" } },
                    Phones = new List<DemographicsUpdateDto.PhoneVersion>
                    {
                        new DemographicsUpdateDto.PhoneVersion { Id = new DemographicsUpdateDto.SecureId { EncryptedValue = "phone-1" } },
                        new DemographicsUpdateDto.PhoneVersion { Id = new DemographicsUpdateDto.SecureId() }
                    },
                    Emails = new List<DemographicsUpdateDto.EmailVersion> { new DemographicsUpdateDto.EmailVersion { Id = new DemographicsUpdateDto.SecureId { EncryptedValue = "email-1" } } }
                };

                scope.GetService<IInteliChartDemographicsPollAcknowledgmentService>()
                    .Accept(new ObjectContext(), update, new DiagnosticDetails { MessageObjectId = "m-1" });

                var queued = new ObjectContext().GetObjects<IcBackgroundTaskQueue>(new FetchSpecification<IcBackgroundTaskQueue>())
                    .Select(t => (t.ProcessorName, Details: JsonConvert.DeserializeObject<SaveChartUpdateActionDetails>(t.ProcessorParameters))).ToList();
                Assert.All(queued, t => Assert.Equal("SaveChartUpdateAction", t.ProcessorName));
                Assert.All(queued, t => Assert.Equal(ChartUpdateAction.Accept, t.Details.Action));
                Assert.Equal(new[] { ("person-1", ChartUpdateEntityType.Demographics), ("phone-1", ChartUpdateEntityType.Phone), ("email-1", ChartUpdateEntityType.Email) },
                    queued.Select(t => (t.Details.EntityId, t.Details.UpdateType)).OrderBy(t => t.Item2 == ChartUpdateEntityType.Demographics ? 0 : t.Item2 == ChartUpdateEntityType.Phone ? 1 : 2));
            }
        }
    }
}
