/*
 * Checks how the IMO IPL service categorizes a visit patient's problem list, against an
 * ImoIplStandIn server. Each test saves the integration partner in test mode, the test URL
 * parameter pointing at the ImoIplStandIn's BaseUrl, and the API key and secret. It also saves a
 * patient, a visit and any problems. It then sets the current user through the container's
 * AppServerCurrentUserContext and calls GetIPLCategorizeAsync with the visit uid as a string. The
 * second test checks that a credential mismatch ends in an exception with no recorded request.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.IMO;
using FrameworkBO.Server.Users;
using Neo.Core;
using Stubs.Imo;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// The problem list's IMO categorization (what the active problem service asks for once its licence check has
    /// passed), through the start container's IMO IPL service, against IMO's stand-in at the test-mode URL. No licence
    /// is made: the test begins behind the check, which stays in force.
    /// </summary>
    [Collection("Start")]
    public class ImoIplCategorizeTests
    {
        [Fact]
        public void ImoIplCategorizesTheVisitPatientsActiveProblems()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var imo = new ImoIplStandIn("imo-client", "imo-secret"))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The ImoIplStandIn maps lexical codes to category names, and NewProblem stores
                // these same numbers as LexicalCodeNull.
                imo.SetCategory("1001", "Cardiovascular");
                imo.SetCategory("2002", "Endocrine");
                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerIMOIPLUid);
                partner.TestMode = true;
                // TestMode goes together with the "IMO.IPL.URL - Test" parameter, and the single
                // recorded request shows that this URL was used.
                ListProductParameter.SetParameterValue(context, "IMO.IPL.URL - Test", imo.BaseUrl + "api/categorize");
                // The key and secret match the ones the ImoIplStandIn was created with.
                ListProductParameter.SetParameterValue(context, "Imo.Product.ProblemProfessional.ApiKey", "imo-client");
                ListProductParameter.SetParameterValue(context, "Imo.Product.ProblemProfessional.ApiKeySecret", "imo-secret");
                var female = new ListGenderFactory(context).CreateObject();
                // The gender's ANSICode is expected in the request as Sex F.
                female.ANSICode = "F";
                var person = new PersonFactory(context).CreateObject();
                person.Gender = female;
                // The patient is created with the person's uid as its own uid. Setting the visit's
                // PatientUid and each problem's PatientUid to the person uid therefore links them
                // all to this patient.
                var patient = new PatientFactory(context).CreateObject(person.PersonUid);
                patient.PersonUid = person.PersonUid;
                // The age is stored as "93 Years", and the request is expected to carry Age 89.
                patient.Age = "93 Years";
                var visit = new VisitFactory(context).CreateObject();
                visit.PatientUid = person.PersonUid;
                var active = context.CreateObject<ListProblemStatus>();
                active.ActiveStatus = true;
                // This status leaves ActiveStatus unset, so the problem given it is expected to be
                // left out of both the request and the categories.
                var resolved = context.CreateObject<ListProblemStatus>();
                var hypertension = NewProblem(context, person.PersonUid, active, 1001, "Hypertension");
                var diabetes = NewProblem(context, person.PersonUid, active, 2002, "Type 2 diabetes");
                // Two active problems share lexical code 2002. They are expected to form one
                // duplicate group with two problems, and both land under Endocrine.
                var diabetesAgain = NewProblem(context, person.PersonUid, active, 2002, "Diabetes mellitus type 2");
                var resolvedProblem = NewProblem(context, person.PersonUid, resolved, 1001, "Old hypertension");
                context.SaveChanges();
                ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = Guid.NewGuid(), ClientId = "Clinic 7" };

                // The current user set just before this call supplies the ClientId, which is
                // expected in the request as SiteId. Result blocks on the task.
                var result = scope.GetService<IImoIplService>().GetIPLCategorizeAsync(new ObjectContext(), visit.VisitUid.ToString()).Result;

                Assert.True(result.IsSuccess);
                // The categories are compared in order, while the Endocrine problems are sorted
                // first because their order is not asserted.
                Assert.Equal(new[] { "Cardiovascular", "Endocrine" }, result.Result.Categories.Select(c => c.Name));
                // Each problem's Code is its PatientProblemDiagnosisHistoryUid as a string. The
                // resolved problem's absence from the request is checked by looking for its uid
                // the same way.
                Assert.Equal(hypertension.ToString(), Assert.Single(result.Result.Categories[0].Problems).Code);
                Assert.Equal(new[] { diabetes.ToString(), diabetesAgain.ToString() }.OrderBy(c => c), result.Result.Categories[1].Problems.Select(p => p.Code).OrderBy(c => c));
                Assert.Equal(2, Assert.Single(result.Result.Duplicates).Problems.Length);
                var sent = Assert.Single(imo.Requests);
                Assert.DoesNotContain(resolvedProblem.ToString(), sent);
                Assert.Contains("\"SiteId\":\"Clinic 7\"", sent);
                Assert.Contains("\"EncounterId\":\"" + visit.VisitUid + "\"", sent);
                Assert.Contains("\"Age\":\"89\",\"Sex\":\"F\"", sent);
            }
        }

        [Fact]
        public void ImoIplErrorStatusIsNotTakenAsACategorization()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var imo = new ImoIplStandIn("imo-client", "imo-secret"))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerIMOIPLUid);
                partner.TestMode = true;
                ListProductParameter.SetParameterValue(context, "IMO.IPL.URL - Test", imo.BaseUrl + "api/categorize");
                ListProductParameter.SetParameterValue(context, "Imo.Product.ProblemProfessional.ApiKey", "imo-client");
                // This secret differs from "imo-secret", the one the ImoIplStandIn was created
                // with.
                ListProductParameter.SetParameterValue(context, "Imo.Product.ProblemProfessional.ApiKeySecret", "old-secret");
                var person = new PersonFactory(context).CreateObject();
                var patient = new PatientFactory(context).CreateObject(person.PersonUid);
                patient.PersonUid = person.PersonUid;
                patient.Age = "40 Years";
                var visit = new VisitFactory(context).CreateObject();
                visit.PatientUid = person.PersonUid;
                context.SaveChanges();
                ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = Guid.NewGuid(), ClientId = "Clinic 7" };

                // Result wraps the failure in an AggregateException, and its inner exception is
                // expected to be an ArgumentException.
                var error = Assert.Throws<AggregateException>(() => scope.GetService<IImoIplService>().GetIPLCategorizeAsync(new ObjectContext(), visit.VisitUid.ToString()).Result);

                Assert.IsType<ArgumentException>(error.InnerException);
                // The ImoIplStandIn records no request for this call.
                Assert.Empty(imo.Requests);
            }
        }

        /// <summary>
        /// Adds an unsaved current, active history row with its own new grouping. Only the status
        /// object, the lexical code and the description vary between calls, and the returned uid
        /// shows up as the problem's Code in the results.
        /// </summary>
        private static Guid NewProblem(ObjectContext context, Guid patientUid, ListProblemStatus status, long lexicalCode, string description)
        {
            var problem = new PatientProblemDiagnosisHistoryFactory(context).CreateObject();
            problem.PatientUid = patientUid;
            problem.GroupingUid = Guid.NewGuid();
            problem.IsCurrentHistoryRow = true;
            problem.IsActive = true;
            problem.ProblemStatus = status;
            problem.LexicalCodeNull = lexicalCode;
            problem.CodeDescription = description;
            return problem.PatientProblemDiagnosisHistoryUid;
        }
    }
}
