using System;
using System.IO;
using AppService.Caching.InMemory;
using cyviRix.FrameworkBO.Interfaces.Caching;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class LppCacheTests
    {
        // The container's product-parameter cache answers the default while the IMO flag is unset, without keeping it;
        // once set, the flag is read and kept, so a later edit is not seen.
        [Fact]
        public void UnsetFlagIsReadAgainButASetOneIsKept()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                new DralanoCache().Remove("ImoStandaloneEnabled");
                var cache = server.Container.GetInstance<ILPPCache>();
                var context = new ObjectContext();
                var oc = new Lazy<ObjectContext>(() => new ObjectContext());

                Assert.True(cache.ImoStandaloneEnabled(oc, true).Result);
                ListProductParameter flag = new ListProductParameterFactory(context).CreateObject();
                flag.ParameterName = "Imo.StandaloneEnabled";
                flag.BoolValue = false;
                context.SaveChanges();
                Assert.False(cache.ImoStandaloneEnabled(oc, true).Result);
                flag.BoolValue = true;
                context.SaveChanges();
                Assert.False(cache.ImoStandaloneEnabled(oc, true).Result);

                new DralanoCache().Remove("ImoStandaloneEnabled");
            }
        }
    }
}
