/*
 * Shows that the internal-providers find control lists only matching providers that have a user
 * row, once it is configured as a find-control behavior row and fetched through the container's
 * service factory. The test saves a behavior row that names the service type and its columns, adds
 * three providers of which two have users, then searches by last-name prefix.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.FindControl;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Neo
{
    /// <summary>
    /// The internal-providers find control, handed out by the find-control factory of the start's container: its fetch joins
    /// each provider to UserPRM on PersonUid, so only a provider with a user row is listed.
    /// </summary>
    [Collection("Start")]
    public class InternalProvidersFindControlTests
    {
        [Fact]
        public void OnlyProvidersWithAUserRowAreListed()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var behavior = new ListFindControlBehaviorFactory(context).CreateObject();
                behavior.Id = "InternalProviders";
                behavior.Name = "Internal providers";
                // The factory is later asked for TokenType.View, which has to match this allowed
                // token type.
                behavior.AllowedTokenType = (int)TokenType.View;
                behavior.ServiceAQN = typeof(FindControlInternalProvidersService).AssemblyQualifiedName;
                behavior.BusinessObject = typeof(ViewProvider).FullName;
                behavior.ColumnsConfig = "{\"PrimaryKey\":\"PersonUid\",\"Columns\":[{\"ColumnName\":\"PersonUid\"},{\"ColumnName\":\"LastName\"}]}";
                behavior.SearchColumns = "[\"LastName\"]";
                // EndingWildcard turns the search text into a prefix, so "Ba" matches Baker and
                // Barnes but not Carter.
                behavior.EndingWildcard = true;
                foreach (var (lastName, hasUser) in new[] { ("Baker", true), ("Barnes", false), ("Carter", true) })
                {
                    var provider = new ViewProviderFactory(context).CreateObject();
                    provider.LastName = lastName;
                    provider.PersonUid = Guid.NewGuid();
                    if (hasUser)
                        new UserPRMFactory(context).CreateObject().PersonUid = provider.PersonUid;
                }
                context.SaveChanges();

                var search = new ObjectContext();
                CommandResult<FindControlResultDto> result;
                using (var scope = new AppServerCompositionRoot())
                {
                    // The container must be initialized with the host's database connection before
                    // any service is resolved, and the search runs inside the scope because the
                    // scope is disposed right after.
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var service = scope.GetService<IFindControlServiceFactory>().Get(search, "InternalProviders", TokenType.View);
                    result = service.Search(search, Guid.Empty, new FindControlSearchDto { SearchText = "Ba" });
                }

                Assert.True(result.IsSuccess, result.GetValidationResultErrorMessages());
                // Barnes matches the prefix but has no UserPRM row, so Baker is the only row left.
                Assert.Equal("Baker", (string)Assert.Single(result.Result.Rows)["LastName"]);
            }
        }
    }
}
