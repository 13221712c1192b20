/*
 * Runs the homepage layouts find control through the composition root's container, against rows
 * saved beforehand. A behavior row names FindControlHomepageConfigurationService as its service
 * and ListGroupUIConfiguration as its business object. The factory resolved from the scope must
 * build that service. A search for "Front" must list both layouts. The homepage configuration
 * service from the same scope then deletes one layout and fails on an unknown uid. Results are
 * kept in locals and asserted after the scope is disposed, so the checks read the database state
 * that the scope's calls left behind.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.FindControl;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.FindControls
{
    /// <summary>
    /// The homepage layouts' find control, from the start's container: the factory builds its service, whose search lists the
    /// layouts, and the container's homepage configuration service deletes a layout and refuses an id with no row.
    /// </summary>
    [Collection("Start")]
    public class HomepageLayoutsFindControlTests
    {
        [Fact]
        public void LayoutsAreListedAndOneIsDeleted()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var behavior = new ListFindControlBehaviorFactory(context).CreateObject();
                behavior.Id = "HomepageLayouts";
                behavior.Name = "Homepage layouts";
                // A View token is allowed here, and the factory below is asked with that same
                // token type.
                behavior.AllowedTokenType = (int)TokenType.View;
                // The factory builds its service from this assembly-qualified type name, so the
                // test asserts the exact type it gets back.
                behavior.ServiceAQN = typeof(FindControlHomepageConfigurationService).AssemblyQualifiedName;
                behavior.BusinessObject = typeof(ListGroupUIConfiguration).FullName;
                // The columns config names GroupUIConfigurationUid as the key and Name as a shown
                // column, and the search reads rows by that Name.
                behavior.ColumnsConfig = "{\"PrimaryKey\":\"GroupUIConfigurationUid\",\"Columns\":[{\"ColumnName\":\"GroupUIConfigurationUid\"},{\"ColumnName\":\"Name\"}]}";
                // Search runs on Name only. With EndingWildcard, the text "Front" matches names
                // that start with it, such as "Front desk" and "Front office".
                behavior.SearchColumns = "[\"Name\"]";
                behavior.EndingWildcard = true;
                var layouts = new[] { "Front desk", "Front office" }.Select(name =>
                {
                    var layout = new ListGroupUIConfigurationFactory(context).CreateObject();
                    layout.Name = name;
                    return layout;
                }).ToList();
                // Both layouts are saved before the scope opens, so their uids are set and the
                // search can find them.
                context.SaveChanges();

                var search = new ObjectContext();
                CommandResult<FindControlResultDto> result;
                CommandResult deleted, unknown;
                using (var scope = new AppServerCompositionRoot())
                {
                    // The scope must be initialized with the server's connection before any
                    // GetService call.
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var service = scope.GetService<IFindControlServiceFactory>().Get(search, "HomepageLayouts", TokenType.View);
                    Assert.IsType<FindControlHomepageConfigurationService>(service);
                    // Guid.Empty is passed for the second argument, and only SearchText is set on
                    // the search DTO.
                    result = service.Search(search, Guid.Empty, new FindControlSearchDto { SearchText = "Front" });
                    var homepageConfigurations = scope.GetService<IHomepageUIConfigurationService>();
                    // This call deletes the first layout by its uid, and the second layout must
                    // remain afterwards.
                    deleted = homepageConfigurations.Delete(new ObjectContext(), layouts[0].GroupUIConfigurationUid);
                    // A fresh random uid has no row, so this delete is expected to return a failed
                    // result rather than throw.
                    unknown = homepageConfigurations.Delete(new ObjectContext(), Guid.NewGuid());
                }

                Assert.True(result.IsSuccess, result.GetValidationResultErrorMessages());
                // Names are sorted here, so the order the rows come back in does not matter.
                Assert.Equal(new[] { "Front desk", "Front office" }, result.Result.Rows.Select(r => (string)r["Name"]).OrderBy(n => n));
                Assert.True(deleted.IsSuccess, deleted.GetValidationResultErrorMessages());
                // A fresh context reads from the store, so a null result shows the row is gone
                // there.
                Assert.Null(new ObjectContext().GetObject<ListGroupUIConfiguration>(layouts[0].GroupUIConfigurationUid));
                Assert.NotNull(new ObjectContext().GetObject<ListGroupUIConfiguration>(layouts[1].GroupUIConfigurationUid));
                Assert.False(unknown.IsSuccess);
            }
        }
    }
}
