/*
 * Three integration tests over the host's data store. The claim status test seeds a superbill and
 * the category and response codes. It wires the clearinghouse services by hand, with an AutoMapper
 * configuration holding only the two code profiles, and feeds a 277 answer through
 * ProcessClaimStatusSendResponseContent. The terminology test saves the standalone service
 * settings, clears the cache keys holding earlier values, opens a session and turns the chosen
 * concepts into diagnosis terms. The table change test registers two client profiles, starts the
 * listener on the host's connection and pushes one insert through it.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Caching.InMemory;
using AppService.Core.Models.IMO.Error.Results;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using AppService.Core.Models.Financials.Clearinghouse.eMedix;
using AutoMapper;
using cyviRix.FrameworkBO.Financials.Clearinghouse;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.MobileNeo;
using FrameworkBO.Server.Financials.Clearinghouse.eMedix;
using FrameworkBO.EventDrivenData.ClientProfile;
using FrameworkBO.Server.EventDrivenData.TableDependency;
using FrameworkBO.Server.EventDrivenData.TableModels;
using FrameworkBO.Server.Interfaces.Terminology;
using FrameworkBO.Server.Users;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using Stubs.Terminology;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Mixed
{
    /// <summary>
    /// Services on data the tests make in the start's data store: the clearinghouse's claim status answer, a
    /// problem search in the terminology service (its stand-in) and a table change reaching the event-driven-data
    /// listener. The problem search is behind the user's IMO diagnosis licence (asset CODES, Licenses.HasImoDiagnosis),
    /// which only the client checks (its refusal: UserLicenceFlagTests); behind it the client calls the
    /// server's service as it is, as here.
    /// </summary>
    [Collection("Start")]
    public class ClaimStatusTerminologyAndTableChangeTests
    {
        [Fact]
        public void ClaimStatusAnswerMarksTheSuperbillAndReportsEachStatusWithItsCodeDescriptions()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var superbill = new SuperbillFactory(context).CreateObject();
                // This external ID matches the SB1001 reference inside the answer, which ties the
                // answer to this superbill.
                superbill.ExternalID = "SB1001";
                new SuperbillAggregateFactory(context).CreateObject(superbill.SuperbillUid).CurrentCarrier = 1;
                var finalized = new ListCategoryCodeFactory(context).CreateObject();
                finalized.ExternalId = "F1";
                finalized.Description = "Finalized/Payment";
                var rejected = new ListCategoryCodeFactory(context).CreateObject();
                rejected.ExternalId = "A7";
                rejected.Description = "Rejected for invalid information";
                // Only response code 65 is seeded. The second status's code 21 finds no text, so
                // its part of the message ends at the colon.
                var paid = new ListResponseCodeFactory(context).CreateObject();
                paid.ExternalId = "65";
                paid.Description = "Claim/line has been paid";
                context.SaveChanges();

                var db = new DBContextProvider();
                var mapper = new MapperConfiguration(c => { c.AddProfile<CategoryCodeMapper>(); c.AddProfile<ResponseCodeMapper>(); }).CreateMapper();
                // The dependencies this processing path does not use are passed as null. Both
                // services share the same DBContextProvider.
                var settings = new EmedixTransactionPortalSettingsService(db, null, null, null, null, null,
                    new CategoryCodeService(new AutoTypeMapper<ListCategoryCode, CategoryCodeDto>(mapper), db),
                    new ResponseCodeService(new AutoTypeMapper<ListResponseCode, ResponseCodeDto>(mapper), db));
                var service = new EmedixClaimStatusService(db, null, new EmedixRequestResponsesService(null, db), settings);
                // The answer holds two STC statuses, F1:65 and A7:21. Both have a charge of 150,
                // with payments of 120 and 0.
                const string answer = "ISA*00*          *00*          *ZZ*EMEDIX         *ZZ*1234567890     *240510*1200*^*00501*000000001*0*P*:~" +
                    "GS*HN*EMEDIX*1234567890*20240510*1200*1*X*005010X212~ST*277*0001*005010X212~BHT*0010*08*SB1001*20240510*1200*DG~" +
                    "HL*1**20*1~NM1*PR*2*ACME HEALTH*****PI*12345~TRN*2*SB1001~STC*F1:65*20240510**150*120~STC*A7:21*20240510**150*0~SE*9*0001~GE*1*1~IEA*1*000000001~";

                var response = service.ProcessClaimStatusSendResponseContent(new ProcessClaimStatusResponse(), answer);

                Assert.True(response.Success, response.Message);
                // Each status is rendered as charge, payment, category text and response text, and
                // the statuses are joined with a comma.
                Assert.Equal("Charge: 150 : Payment: 120 Finalized/Payment : Claim/line has been paid, Charge: 150 : Payment: 0 Rejected for invalid information :", response.Message);
                var check = new ObjectContext();
                Assert.Equal(SystemGuid.ListSuperbillStatus_ClaimStatusResponse, new SuperbillFactory(check).FindObject(superbill.SuperbillUid).SuperbillStatusUid);
                var rows = new eReportRowsFactory(check).Find("superbillUid = {0}", superbill.SuperbillUid).OrderBy(r => r.errorFlag).ToList();
                Assert.Equal(new[] { "E", "I" }, rows.Select(r => r.errorFlag));
                Assert.StartsWith(" Charge: 150 : Payment: 0 Rejected", rows[0].errorDescription);
                // The error row's description starts with a space and carries the rejecting
                // category code.
                Assert.Contains("Error Code: A7", rows[0].errorDescription);

                // Unparseable content comes back as a response message; no exception is thrown.
                Assert.Equal("Cannot parse content into 277 format", service.ProcessClaimStatusSendResponseContent(new ProcessClaimStatusResponse(), "not an interchange").Message);
            }
        }

        [Fact]
        public void TerminologySessionIsOpenedForTheUsersSiteAndItsChosenConceptsBecomeDiagnosisTerms()
        {
            // The terminology server is built with an authorization value and the version string
            // that GetVersion later parses back.
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var terminology = new TerminologyServer("Bearer standalone-key", "1.8.0"))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var parameters = new ListProductParameterFactory(context);
                // Two string settings and one flag are stored. Setting BoolValue from value ==
                // null makes it true only for the flag, whose StringValue is null.
                foreach (var (name, value) in new[] { ("TerminologyApi.StandaloneBaseUrl", terminology.BaseUrl), ("TerminologyApi.StandaloneAuthorization", terminology.Authorization), ("Imo.StandaloneEnabled", null) })
                {
                    var parameter = parameters.CreateObject();
                    parameter.ParameterName = name;
                    parameter.StringValue = value;
                    parameter.BoolValue = value == null;
                }
                context.SaveChanges();
                ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = Guid.NewGuid(), ClientId = "Clinic 7", IsReplicationDatabase = true };
                // These cache keys are cleared before the service is resolved, so the settings are
                // read from the parameters just saved.
                var cache = scope.GetService<IDralanoCache>();
                var cached = new[] { "TerminologyStandaloneClient", "TerminologyStandaloneAuthorization", "ImoStandaloneEnabled", "TerminologyService_GetEcho" };
                Array.ForEach(cached, cache.Remove);
                var service = scope.GetService<ITerminologyService>();

                // The current user's ClientId is sent as SiteExternalId in the session request.
                var session = service.CreateSession(new SessionRequest { ClientAppVersion = "9.1" }).Result;
                Assert.True(session.IsSuccess);
                Assert.Contains("\"SiteExternalId\":\"Clinic 7\"", terminology.SessionRequest(session.Result.SessionToken));
                // The echo result is parsed to Version 1.8.0, matching the value the terminology
                // server was built with.
                Assert.Equal(new Version(1, 8, 0), service.GetVersion(service.GetEcho().Result.Result));

                // One concept with three codings is chosen. The ICD10 coding with sequence 1
                // becomes the primary diagnosis, and the SNOMED code is attached to it.
                terminology.Choose(session.Result.SessionToken, "[{\"CodableConcepts\":[{\"ExternalConceptID\":\"31235\",\"Text\":\"Type 2 diabetes\",\"Codings\":[" +
                    "{\"Sequence\":2,\"CodingSystemName\":\"SNOMED\",\"Code\":\"44054006\"}," +
                    "{\"Sequence\":1,\"CodingSystemName\":\"ICD10\",\"Code\":\"E11.9\",\"Description\":\"Type 2 diabetes mellitus\",\"HccInfo\":[{\"HCCCommunityFactors\":0.105,\"HCCModelCat\":19}]}," +
                    "{\"Sequence\":3,\"CodingSystemName\":\"ICD10\",\"Code\":\"Z79.4\",\"Description\":\"Long term use of insulin\"}]}]}]");
                var terms = service.GetSessionTerms(session.Result.SessionToken).Result;

                Assert.True(terms.IsSuccess);
                var term = Assert.Single(terms.Result);
                Assert.Equal("E11.9", term.PrimaryDiagnosis.Icd10Code);
                // The description comes from the concept's Text, not from the coding's own
                // Description.
                Assert.Equal("Type 2 diabetes", term.PrimaryDiagnosis.Description);
                Assert.Equal("44054006", term.PrimaryDiagnosis.SnomedCode);
                // The numeric HccModelCat of the primary coding comes back as a string.
                Assert.Equal("19", term.PrimaryDiagnosis.Icd10HccModelCat);
                var secondary = Assert.Single(term.SecondaryDiagnoses);
                Assert.Equal("Z79.4", secondary.Icd10Code);
                // The other ICD10 coding becomes a secondary diagnosis, with the concept's
                // ExternalConceptID as its parent code.
                Assert.Equal("31235", secondary.ParentLexicalCode);
                Array.ForEach(cached, cache.Remove); // the settings this test cached are not the next test's
            }
        }

        [Fact]
        public void TableChangeReachesTheListenerAndFlagsOnlyTheProfilesWhoseFilterItMatches()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var profiles = new EDDClientProfileService();
                Guid patient = Guid.NewGuid(), watching = Guid.NewGuid(), other = Guid.NewGuid();
                // Both profiles filter on a Patient list, but only the first profile lists the
                // patient that the insert below uses.
                profiles.AddClientProfile(watching, "HospitalRound", "{\"Patient\":[\"" + patient + "\"]}", "PRMAppService8000");
                profiles.AddClientProfile(other, "HospitalRound", "{\"Patient\":[\"" + Guid.NewGuid() + "\"]}", "PRMAppService8000");
                // The flags are reset so that only the insert can set them.
                profiles.ResetDataChanged(watching);
                profiles.ResetDataChanged(other);

                // The asserts run after the listener is disposed, reading flags that stay on the
                // profile service.
                using (var listener = EventDrivenDataListener.Start((DBContext)server.RuntimeContext.DBConnection, profiles))
                {
                    Assert.True(listener.HospitalRounds.IsStarted);
                    // Notify is called directly with an Insert, in place of a real table change;
                    // the profile whose filter matches the patient uid is flagged.
                    listener.HospitalRounds.Notify(global::TableDependency.SqlClient.Base.Enums.ChangeType.Insert, new HospitalRoundTableModel { HospitalRoundUid = Guid.NewGuid(), PatientUid = patient, Location = "Ward 3", Notes = "" });
                }

                Assert.True(profiles.HasChanges(watching));
                Assert.False(profiles.HasChanges(other));
            }
        }
    }
}
