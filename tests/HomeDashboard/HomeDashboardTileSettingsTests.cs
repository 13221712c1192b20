using System;
using System.IO;
using AppService.Core.Models.HomeDashboard;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.HomeDashboard
{
    /// <summary>
    /// A user's home dashboard tile settings through the start's container: the first save of a tile makes its row, a
    /// later save of the same user's tile updates that row; another user's tile has none.
    /// </summary>
    [Collection("Start")]
    public class HomeDashboardTileSettingsTests
    {
        [Fact]
        public void SavingATileTwiceKeepsOneRowWithTheLatestSettings()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var settings = scope.GetService<IHomeDashboardUserConfigurationService>();
                Guid user = Guid.NewGuid(), tile = Guid.NewGuid(), type = Guid.NewGuid();

                var first = settings.Save(new ObjectContext(), new HomeDashboardUserConfigurationDto { UserId = user, TileInstanceId = tile, TileTypeId = type, isPrimaryControl = true, Data = "{\"rows\":5}" });
                var second = settings.Save(new ObjectContext(), new HomeDashboardUserConfigurationDto { UserId = user, TileInstanceId = tile, TileTypeId = type, isPrimaryControl = true, Data = "{\"rows\":10}" });

                Assert.True(first.IsSuccess);
                Assert.NotEqual(Guid.Empty, first.Result.Pk);
                Assert.Equal(first.Result.Pk, second.Result.Pk);
                Assert.Equal("{\"rows\":10}", settings.Get(new ObjectContext(), first.Result.Pk).Result.Data);
                Assert.Null(settings.Get(new ObjectContext(), Guid.NewGuid(), tile, type).Result);
            }
        }
    }
}
