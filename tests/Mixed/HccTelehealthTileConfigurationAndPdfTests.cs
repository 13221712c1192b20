/*
 * Runs several server-side services against rows the tests write into the data store of a started
 * ServerHost, then reads them back through a fresh ObjectContext so only saved data is seen. Each
 * test starts and disposes its own host, writes its inputs, calls SaveChanges, and only then
 * builds the service under test. The HCC tests store a JSON rule set as a product parameter and
 * score diagnosis lists with it. The other tests cover call participants, a replication status
 * tile, transmission configurations and PDF conversion, and each also checks what happens with an
 * unknown key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AppService.Core.Models.Attachments;
using AppService.Core.Models.HomeDashboard.ReplicationClient;
using AppService.Core.Models.HCCDisease;
using AppService.Core.Models.InviteToCall;
using AutoMapper;
using cyviRix.FrameworkBO.HCCDisease;
using cyviRix.FrameworkBO.HomeDashboard.ReplicationClient;
using cyviRix.FrameworkBO.InviteToCall;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.FrameworkBO.PDFAttachment;
using cyviRix.FrameworkBO.Repositories.Transmissions;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.MobileNeo;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Mixed
{
    /// <summary>
    /// Services on data the tests make in the start's data store: HCC risk scoring, telehealth call
    /// invitations (begun behind the client's telehealth licence check, which stays in force: no licence is made), a
    /// home dashboard tile, a configuration repository and converting an attachment to PDF.
    /// </summary>
    [Collection("Start")]
    public class HccTelehealthTileConfigurationAndPdfTests
    {
        /// <summary>
        /// JSON rule set for one model year: MAX picks the highest HCC value among the named
        /// categories, Interaction combines the two earlier rule results by their upper-case names,
        /// and SUM_ALL adds up every rule. The single category supplies the name that
        /// GetCategoryName returns for model category 18.
        /// </summary>
        const string HccConfiguration =
            "{\"HCCYear\":[{\"Year\":2020,\"Version\":\"V24\",\"Description\":\"CMS-HCC\",\"rules\":[" +
            "{\"name\":\"Diabetes\",\"method\":\"MAX(HCC18,HCC19)\"}," +
            "{\"name\":\"Heart\",\"method\":\"MAX(HCC85)\"}," +
            "{\"name\":\"Interaction\",\"method\":\"(DIABETES+HEART)*0.5\"}," +
            "{\"name\":\"Disease HCC Total\",\"method\":\"SUM_ALL\"}]," +
            "\"categories\":[{\"Description\":\"Diabetes with complications\",\"HccModelCat\":18}]}]}";

        [Fact]
        public void HccScoreTakesEachRulesMaximumAndSumsTheRulesFromTheStoredConfiguration()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The calculator reads its configuration from the product parameter under this
                // system Guid, so the parameter must be saved before the calculator loads.
                new ListProductParameterFactory(context).CreateObject(SystemGuid.HCCDiseaseConfigurationUid).StringValue = HccConfiguration;
                context.SaveChanges();

                // HCCDiseaseConfiguration is static, so every calculator shares it; clearing it
                // before LoadHCCDiseaseConfiguration lets the load pick up the text saved above.
                HCCDiseaseCalculator.HCCDiseaseConfiguration = "";
                var calculator = new HCCDiseaseCalculator();
                calculator.LoadHCCDiseaseConfiguration(new ObjectContext());
                // Traced through the rules: DIABETES is MAX(0.302, 0.105) = 0.302 and carries the
                // E11.22 diagnosis of the winning row, and HEART is 0.331. INTERACTION is (0.302 +
                // 0.331) * 0.5 = 0.3165, and the total is 0.302 + 0.331 + 0.3165 = 0.9495. The
                // call asks for 2024, yet the result carries 2020, the only configured year.
                var result = calculator.CalculateDiseaseHCC(new List<HCC_Dto>
                {
                    new HCC_Dto { Category = "HCC18", HCC = 0.302, HccModelCat = 18, DxDetail = new DxDto { Code10 = "E11.22" } },
                    new HCC_Dto { Category = "HCC19", HCC = 0.105, HccModelCat = 19, DxDetail = new DxDto { Code10 = "E11.9" } },
                    new HCC_Dto { Category = "HCC85", HCC = 0.331, HccModelCat = 85, DxDetail = new DxDto { Code10 = "I50.9" } }
                }, 2024);

                Assert.Equal(2020, result.Year);
                // The third argument compares doubles to six decimal places, because sums such as
                // 0.9495 are not exact in binary floating point.
                Assert.Equal(0.302, result.ResultValues["DIABETES"].Value, 6);
                Assert.Equal("E11.22", result.ResultValues["DIABETES"].DxDetail.Code10);
                Assert.Equal(0.3165, result.ResultValues["INTERACTION"].Value, 6);
                Assert.Equal(0.302 + 0.331 + 0.3165, result.DiseaseHCCTotal, 6);
                Assert.Equal(2, result.HccCategoryTotal);
                Assert.Equal("Diabetes with complications", calculator.GetCategoryName(18, "HCC18"));
            }
        }

        [Fact]
        public void ARuleIsFoundByItsWholeCategoryNameNotByAPrefix()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // HCC1 is a prefix of HCC10 and HCC11, and the Renal rule comes first, so a prefix
                // match would return Renal; the assertions below require the whole category name
                // to match.
                new ListProductParameterFactory(context).CreateObject(SystemGuid.HCCDiseaseConfigurationUid).StringValue =
                    "{\"HCCYear\":[{\"Year\":2020,\"Version\":\"V24\",\"Description\":\"CMS-HCC\",\"rules\":[" +
                    "{\"name\":\"Renal\",\"method\":\"MAX(HCC10,HCC11)\"},{\"name\":\"Sepsis\",\"method\":\"MAX(HCC1,HCC2)\"}]}]}";
                context.SaveChanges();

                HCCDiseaseCalculator.HCCDiseaseConfiguration = "";
                var calculator = new HCCDiseaseCalculator();
                calculator.LoadHCCDiseaseConfiguration(new ObjectContext());

                Assert.Equal("Sepsis", calculator.FindRule("HCC1").name);
                // Given model category number 1, HCCModelDescription returns the name of the rule
                // that holds HCC1.
                Assert.Equal("Sepsis", calculator.HCCModelDescription(1));
            }
        }

        [Fact]
        public void CallParticipantsAreSplitIntoContactsAndProvidersLeavingOutTheUninvited()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var appointment = new AppointmentFactory(context).CreateObject();
                appointment.PatientUid = Guid.NewGuid();
                Guid contact = Guid.NewGuid(), provider = Guid.NewGuid(), uninvited = Guid.NewGuid();
                var participants = new AppointmentTelehealthParticipantFactory(context);
                // Two invited participants, one of each type, plus one uninvited contact that the
                // service must leave out of every list.
                foreach (var (uid, type, isUninvited) in new[] { (contact, ParticipantTypes.Contact, false), (provider, ParticipantTypes.Provider, false), (uninvited, ParticipantTypes.Contact, true) })
                {
                    var participant = participants.CreateObject();
                    participant.AppointmentUid = appointment.AppointmentUid;
                    participant.ParticipantUid = uid;
                    participant.ParticipantType = type;
                    participant.IsUninvited = isUninvited;
                }
                context.SaveChanges();

                var service = new InviteToCallService();
                var result = service.GetParticipants(new ObjectContext(), new InviteToCallGetParticipantsRequestDto { AppointmentId = appointment.AppointmentUid }).Result;

                Assert.True(result.GetSuccess);
                Assert.Equal(appointment.PatientUid, result.PatientId);
                // Only the invited contact appears, so IsUninvited rows are dropped before the
                // split by ParticipantType, and AppointmentTelehealthParticipantIds holds just the
                // two invited rows.
                Assert.Equal(new[] { contact }, result.ContactIds);
                Assert.Equal(new[] { provider }, result.ProviderIds);
                Assert.Equal(2, result.AppointmentTelehealthParticipantIds.Count);

                // An appointment Guid with no saved row is reported through GetSuccess being
                // false.
                var missing = service.GetParticipants(new ObjectContext(), new InviteToCallGetParticipantsRequestDto { AppointmentId = Guid.NewGuid() }).Result;
                Assert.False(missing.GetSuccess);
            }
        }

        [Fact]
        public void ReplicationClientTileShowsTheMachinesStatusWithUnsetDatesAsNull()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var status = context.CreateObject<ViewReplicationStatus>();
                var machine = Guid.NewGuid();
                status.CacheMachineUid = machine;
                // DateTime.MinValue stands for an unset start time, and the mapping turns it into
                // a null StartAt; the real LogonAt passes through unchanged.
                status.DownloadStartAt = DateTime.MinValue;
                status.LogonAt = new DateTime(2024, 5, 1, 8, 30, 0);
                status.DownloadTotal = 7;
                status.DownloadPending = true;
                status.PatientsToDownloadNull = 3;
                status.DownloadStatus = "Running";
                context.SaveChanges();

                // The tile's shape comes from the HdReplicationClientMapper profile alone; the two
                // fetch objects and the typed mapper are passed to the service through its
                // constructor.
                var mapper = new MapperConfiguration(c => c.AddProfile<HdReplicationClientMapper>()).CreateMapper();
                var service = new HdReplicationClientService(new HdGetReplicationClient(), new HdGetReplicationClientOwnerData(),
                    new AutoTypeMapper<ViewReplicationStatus, ReplicationClientDto>(mapper));
                var tile = service.GetReplicationClientAsync(new ObjectContext(), machine).Result;

                Assert.True(tile.IsSuccess);
                Assert.Equal(machine.ToString(), tile.Result.ReplicationClientId);
                Assert.Equal(new DateTime(2024, 5, 1, 8, 30, 0), tile.Result.LogonAt);
                Assert.Null(tile.Result.DownloadStatus.StartAt);
                Assert.Equal(7, tile.Result.DownloadStatus.Total);
                Assert.Equal(3, tile.Result.DownloadStatus.Patients);
                Assert.True(tile.Result.DownloadStatus.Pending);
                Assert.Equal("Running", tile.Result.DownloadStatus.Status);
                Assert.Empty(tile.Result.OwnerData);
                // An unknown machine Guid yields a failed result rather than an exception.
                Assert.True(service.GetReplicationClientAsync(new ObjectContext(), Guid.NewGuid()).Result.IsFailure);
            }
        }

        [Fact]
        public void TransmissionConfigurationRepositoryReadsAndUpdatesExistingConfigurationsOnly()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var configuration = new TransmissionConfigurationFactory(context).CreateObject();
                configuration.TransmissionType = "FAX";
                configuration.MaxSendAttempts = 3;
                configuration.NorsaviaClientID = "client-1";
                context.SaveChanges();

                var repository = new TransmissionConfigurationRepository(new DBContextProvider());
                var dto = repository.Read(configuration.TransmissionConfigurationUid);
                Assert.Equal("FAX", dto.TransmissionType);
                Assert.Equal("client-1", dto.NorsaviaClientId);

                dto.MaxSendAttempts = 5;
                // Save with a null second argument updates the row named by the DTO's
                // TransmissionConfigurationUid, and the read after it returns the stored 5.
                repository.Save(dto, null);
                Assert.Equal(5, repository.Read(configuration.TransmissionConfigurationUid).MaxSendAttempts);

                // With the DTO pointing at a Guid that has no row, Save writes nothing because it
                // only updates existing configurations, so the read returns null.
                dto.TransmissionConfigurationUid = Guid.NewGuid();
                repository.Save(dto, null);
                Assert.Null(repository.Read(dto.TransmissionConfigurationUid));
            }
        }

        [Fact]
        public void TextAttachmentIsConvertedToPdf()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var converted = new ConvertAttachmentToPDF().ConvertAttachment(
                    new AttachmentContentsDto { Extension = "txt", FileName = "note.txt", Data = Encoding.UTF8.GetBytes("Blood pressure 120/80") },
                    new ObjectContext(), Guid.NewGuid().ToString());

                Assert.Equal(".pdf", converted.Extension);
                // Every PDF file starts with the ASCII bytes %PDF, so the first four bytes show
                // that real PDF data came back.
                Assert.Equal("%PDF", Encoding.ASCII.GetString(converted.Data, 0, 4));
                // Assert.Throws matches the exact type, so an unsupported extension must raise
                // System.Exception itself and not a subclass.
                Assert.Throws<Exception>(() => new ConvertAttachmentToPDF().ConvertAttachment(
                    new AttachmentContentsDto { Extension = "xyz", FileName = "a.xyz", Data = new byte[1] }, new ObjectContext(), ""));
            }
        }
    }
}
