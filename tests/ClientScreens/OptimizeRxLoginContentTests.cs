/*
 * Checks that the OptimizeRx service from an initialized composition root asks for login content
 * with the current user's provider NPI and the configured key, and returns the markup and display
 * time it gets back. OptimizeRxStandIn answers per NPI. The product parameters point the service
 * at its BaseUrl and supply the key, duration and request template. The provider record and the
 * current user are in place before the single call.
 */
using System;
using System.IO;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.OptimizeRx;
using FrameworkBO.Server.Users;
using Neo.Core;
using Stubs.OptimizeRx;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// OptimizeRx's login content for the signed-in provider, through the service of the start's container, against the
    /// content service's stand-in at the product parameter's URL: the request template is filled with the provider's NPI
    /// and the key, and the answer's StandardTag is shown for the configured time.
    /// </summary>
    [Collection("Start")]
    public class OptimizeRxLoginContentTests
    {
        [Fact]
        public void LoginContentIsAskedForTheProvidersNpiWithTheKey()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var optimizeRx = new OptimizeRxStandIn("orx-key"))
            using (var scope = new AppServerCompositionRoot())
            {
                // Initialize runs on the host's database connection before any GetService call on
                // the scope.
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The content is tied to this NPI, so getting exactly this markup back below shows
                // that the request carried the provider's NPI.
                optimizeRx.SetContent("1234567893", "<a href=\"https://offers.example/1\">Savings</a>");
                var context = new ObjectContext();
                ListProductParameter.SetParameterValue(context, "OptimizeRX.LoginContentRequest.Url", optimizeRx.BaseUrl + "logincontent");
                // This is the same key the OptimizeRxStandIn was built with.
                ListProductParameter.SetParameterValue(context, "OptimizeRX.LoginContentRequest.Key", "orx-key");
                ListProductParameter.SetParameterValue(context, "OptimizeRX.LoginContentRequest.DisplayDurationSeconds", 9);
                ListProductParameter.SetParameterValue(context, "OptimizeRX.LoginContentRequest.XMLRequestTemplate",
                    "<LoginContentRequest><Key>##KEY##</Key><PractitionerId>##PRACTITIONERID##</PractitionerId><State>##PRACTITIONERSTATE##</State></LoginContentRequest>");
                var user = Guid.NewGuid();
                var provider = new ProviderFactory(context).CreateObject(user);
                provider.NPI = "1234567893";
                context.SaveChanges();
                ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = user };

                // Result blocks until the task ends; the service is asked only after the provider
                // is saved and the current user is set.
                var content = scope.GetService<IOptimizeRxService>().GetOptimizeRxLoginContent().Result;

                Assert.True(content.IsSuccess);
                Assert.Equal("<a href=\"https://offers.example/1\">Savings</a>", content.Result.Content);
                // 9 is the DisplayDurationSeconds parameter, passed through as DurationTimeout.
                Assert.Equal(9, content.Result.DurationTimeout);
            }
        }
    }
}
