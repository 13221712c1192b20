/*
 * Runs identity registration and the metrics upload through the app server's services, against an
 * identity server and a metrics API started in the test. Both tests go through
 * IdentitySettingsAndPerson, which clears the cached identity client and stores product parameters
 * that leave the practice with no client id or secret. The registration therefore has to register
 * a client first and store its id. The metrics test adds the metrics base URL and names, posts a
 * tutorial metric for the person, and reads the one batch the metrics API received.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Caching.InMemory;
using AppService.Core.Models.FND.Metric;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Identity;
using FrameworkBO.Server.Interfaces.Identity;
using FrameworkBO.Server.Interfaces.Metrics;
using FrameworkBO.Server.Repositories.Metrics;
using FrameworkBO.Util;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Stubs.PlatformServices;
using Xunit;

namespace FrameworkBO.Tests.Security
{
    /// <summary>
    /// Identity registration and tokens, and the metrics upload, resolved from the start's container, against the
    /// identity server's and the metrics API's stand-ins at the product's settings (IdentityApi.*, MetricsApi.BaseUrl).
    /// A practice without an identity client registers one first (with the stored API key) and keeps it.
    /// </summary>
    [Collection("Start")]
    public class IdentityAndMetricsTests
    {
        [Fact]
        public void IdentityRegistrationOfAPortalPatientRegistersThePracticeClientAndLinksTheSubject()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var identity = new IdentityServerStandIn("api-key-1"))
            using (var scope = new AppServerCompositionRoot())
            {
                // Services resolve from this scope only after it has the host's database
                // connection.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var person = IdentitySettingsAndPerson(scope, context, identity);
                context.SaveChanges();

                // Registration looks the person up by uid in a new context, so it reads the row
                // saved above.
                var result = scope.GetService<IFhirPersonRegistrationService>().RegisterPatientPortalUser(new ObjectContext(), person.PersonUid, true).Result;

                // GetFirstError supplies the failure text if the assertion fails.
                Assert.True(result.IsSuccess, result.GetFirstError());
                // The challenge answer is the person's birthdate written as two-digit month,
                // two-digit day and four-digit year.
                Assert.Equal("03/07/1985", result.Result.ChallengeAnswer);
                // Exactly one user reached the identity server, on the api/users route, carrying
                // the person's email.
                var user = Assert.Single(identity.Users);
                Assert.Equal("api/users", user.Route);
                Assert.Equal("ada@example.org", (string)JObject.Parse(user.Json)["Email"]);
                var check = new ObjectContext();
                var link = new RelPersonIdentitySubjectFactory(check).FindFirst("PersonUid = {0}", person.PersonUid);
                // The subject id the identity server gave back is stored as the person's link,
                // typed as FhirPerson.
                Assert.Equal(user.SubjectId, link.SubjectUid);
                Assert.Equal(RelPersonIdentitySubject.Types.FhirPerson, link.Type);
                // A single client request means the client was registered once.
                Assert.Single(identity.ClientRequests);
                // The client id parameter, created empty, now holds the registered client's id.
                Assert.False(string.IsNullOrEmpty(new ListProductParameterFactory(check).FindObject(SystemGuid.IdentityApiDralanoClientId).StringValue));
            }
        }

        [Fact]
        public void TutorialMetricIsUploadedWithAnIdentityToken()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var identity = new IdentityServerStandIn("api-key-2"))
            using (var metrics = new MetricsApiStandIn(identity))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // Clearing the cached metrics client makes the service build one from this test's
                // parameters.
                scope.GetService<IDralanoCache>().Remove(MetricsApiRepository.MetricsClientCacheKey);
                var context = new ObjectContext();
                var person = IdentitySettingsAndPerson(scope, context, identity);
                // The metrics service takes its base URL and its type and subtype names from these
                // parameters.
                Parameter(context, "MetricsApi.BaseUrl", metrics.BaseUrl);
                Parameter(context, "Metrics.Type.Tutorial", "Tutorial");
                Parameter(context, "Metrics.SubType.Tutorial", "Viewed");
                context.SaveChanges();

                // The metric's Id is the person uid as text, and the uploaded value carries that
                // person's Name.
                var result = scope.GetService<IMetricsApiService>().PostTutorialMetric(new PostTutorialMetricDto { Id = person.PersonUid.ToString(), Text = "Charting basics" }).Result;

                Assert.True(result.IsSuccess, result.GetFirstError());
                // The metrics API received one post whose body is a JSON array holding one metric.
                var metric = (JObject)JArray.Parse(Assert.Single(metrics.Posts)).Single();
                Assert.Equal("Tutorial", (string)metric["MetricTypeName"]);
                Assert.Equal("Viewed", (string)metric["MetricSubTypeName"]);
                // Value is itself a JSON string, so it is parsed a second time to reach Name and
                // Text.
                var value = JObject.Parse((string)metric["Value"]);
                Assert.Equal("Lovelace, Ada", (string)value["Name"]);
                Assert.Equal("Charting basics", (string)value["Text"]);
            }
        }

        /// <summary>The identity settings of a practice with no identity client yet, and a person to register.</summary>
        static Person IdentitySettingsAndPerson(AppServerCompositionRoot scope, ObjectContext context, IdentityServerStandIn identity)
        {
            // Removing the cached identity client makes the next call use the parameters below
            // rather than a cached client.
            scope.GetService<IDralanoCache>().Remove(IdentityApiRepository.IdentityClientCacheKey);
            Parameter(context, "IdentityApi.BaseUrl", identity.BaseUrl);
            // The API key is stored after StringCipher encrypts it with
            // IdentityApiRepository.IdentityHash.
            Parameter(context, "IdentityApi.ApiKey", StringCipher.Encrypt(identity.ApiKey, IdentityApiRepository.IdentityHash));
            Parameter(context, "IdentityApi.GrantType", "client_credentials");
            // The client secret and id are created empty under their fixed uids, so the practice
            // has no identity client until registration fills in the id.
            Parameter(context, "IdentityApi.Dralano.ClientSecret", string.Empty, SystemGuid.IdentityApiDralanoClientSecret);
            Parameter(context, "IdentityApi.Dralano.ClientId", string.Empty, SystemGuid.IdentityApiDralanoClientId);
            var person = new PersonFactory(context).CreateObject();
            person.FirstName = "Ada";
            person.LastName = "Lovelace";
            person.FullName = "Ada Lovelace";
            person.Name = "Lovelace, Ada";
            person.Email1 = "ada@example.org";
            // The birthdate set here is the one expected back as the challenge answer.
            person.Birthdate = new NeoDate(new DateTime(1985, 3, 7));
            return person;
        }

        /// <summary>
        /// Adds a product parameter without saving; a uid is given only for the rows that are later
        /// found by fixed uid.
        /// </summary>
        static void Parameter(ObjectContext context, string name, string value, Guid? uid = null)
        {
            var parameter = uid.HasValue ? new ListProductParameterFactory(context).CreateObject(uid.Value) : new ListProductParameterFactory(context).CreateObject();
            parameter.ParameterName = name;
            parameter.StringValue = value;
        }
    }
}
