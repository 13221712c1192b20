/*
 * Builds two material categories, only one of them trackable, and one material in each, then calls
 * the material service taken from a composition root set up on the started server's connection.
 * Each call gets a fresh ObjectContext, so every result reflects what earlier calls saved.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.ExternalMaterial;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// Marking outside material (a quick-start guide) viewed by a user, through the service of the start's container:
    /// a trackable material is marked once, a material of an untracked category never (its settings' list needs SQL
    /// Server, see README).
    /// </summary>
    [Collection("Start")]
    public class ExternalMaterialViewedTests
    {
        [Fact]
        public void TrackableMaterialIsMarkedViewedOnceAndUntrackedMaterialNever()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The composition root is initialised with the server's database connection before
                // the service is taken from it.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var guides = new ExternalMaterialSourceCategoryFactory(context).CreateObject();
                guides.CategoryName = "Quick start guides";
                guides.IsTrackable = true;
                var news = new ExternalMaterialSourceCategoryFactory(context).CreateObject();
                news.CategoryName = "News";
                // Each material points at its category through the category's uid, which is
                // already set before SaveChanges.
                var guide = new ExternalMaterialSourceFactory(context).CreateObject();
                guide.ExternalMaterialSourceCategoryUid = guides.ExternalMaterialSourceCategoryUid;
                var article = new ExternalMaterialSourceFactory(context).CreateObject();
                article.ExternalMaterialSourceCategoryUid = news.ExternalMaterialSourceCategoryUid;
                context.SaveChanges();
                var user = Guid.NewGuid();
                var service = scope.GetService<IExternalMaterialService>();

                // The first call on the trackable guide reports true. The second call for the same
                // user reports false, since the view is already recorded.
                Assert.True(service.SetExternalMaterialIsViewedAsync(new ObjectContext(), guide.ExternalMaterialSourceUid, user).Result.Result);
                Assert.False(service.SetExternalMaterialIsViewedAsync(new ObjectContext(), guide.ExternalMaterialSourceUid, user).Result.Result);
                // A material in the untracked News category reports false, while an unknown
                // material uid gives a failed result rather than false.
                Assert.False(service.SetExternalMaterialIsViewedAsync(new ObjectContext(), article.ExternalMaterialSourceUid, user).Result.Result);
                Assert.True(service.SetExternalMaterialIsViewedAsync(new ObjectContext(), Guid.NewGuid(), user).Result.IsFailure);

                // Only one link row exists for the user, and it points at the guide, so neither
                // the repeated call nor the untracked material added a row.
                var viewed = new ObjectContext().GetObjects(new FetchSpecification<RelExternalMaterialSourceUserPRM> { Qualifier = Qualifier.Format("UserPRMUid = {0}", user) });
                Assert.Equal(guide.ExternalMaterialSourceUid, Assert.Single(viewed).ExternalMaterialSourceUid);
            }
        }
    }
}
