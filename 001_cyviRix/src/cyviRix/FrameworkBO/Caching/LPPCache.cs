/*
 * Caches a few product-parameter values: a standalone-enabled flag, a standalone authorization
 * string for the terminology API, and a pair of license serial and key. Each value is read on its
 * first request through the lazily created ObjectContext. It is then kept under a fixed cache key
 * with a forever policy, so the context is opened only when the cache has no entry.
 */
using System;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Caching;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using Neo.Core;

namespace cyviRix.FrameworkBO.Caching
{
    public class LPPCache : ILPPCache
    {
        private readonly IDralanoCache _dralanoCache;

        public LPPCache(IDralanoCache dralanoCache)
        {
            _dralanoCache = dralanoCache;
        }

        public async Task<bool> ImoStandaloneEnabled(Lazy<ObjectContext> oc, bool defaultValue = false)
        {
            return await _dralanoCache.GetOrAddAsync("ImoStandaloneEnabled",
                async entry =>
                {
                    var productParameter = await ProductParameterUtility.ReadByNameAsync2(oc.Value, "Imo.StandaloneEnabled")
                                                             .ConfigureAwait(false);
                    bool? value = productParameter?.BoolValueNull;
                    // A missing parameter or a null bool returns defaultValue through
                    // entry.ExpireImmediately, so that fallback is not kept the way a real value
                    // is.
                    return value ?? entry.ExpireImmediately(defaultValue);
                },
                DralanoCache.GetForeverCachePolicy());
        }

        public async Task<string> TerminologyStandaloneAuthorization(Lazy<ObjectContext> oc)
        {
            var terminologyAuth = await _dralanoCache.GetOrAddAsync("TerminologyStandaloneAuthorization",
                async entry =>
                {
                    var productParameter = await ProductParameterUtility.ReadByNameAsync2(oc.Value, "TerminologyApi.StandaloneAuthorization")
                        .ConfigureAwait(false);
                    // A missing parameter or a null string throws rather than returning a null
                    // authorization.
                    return productParameter?.StringValue ?? throw new Exception("Invalid TerminologyApi.StandaloneAuthorization");
                },
                DralanoCache.GetForeverCachePolicy());

            return terminologyAuth;
        }

        public async Task<(string, string)> FoxitLicense(IDisposableLazy<ObjectContext> oc)
        {
            var foxitLicense = await _dralanoCache.GetOrAddAsync("LPPCacheFoxitLicense",
                async entry =>
                {
                    // Either half of the pair may be null if its parameter is missing; the pair is
                    // cached exactly as read.
                    var sn = (await ProductParameterUtility.ReadByNameAsync2(oc.Value, "Foxit.NET.LicenseSN")
                        .ConfigureAwait(false))?.StringValue;

                    var key = (await ProductParameterUtility.ReadByNameAsync2(oc.Value, "Foxit.NET.LicenseKey")
                        .ConfigureAwait(false))?.StringValue;

                    return (sn, key);
                },
                DralanoCache.GetForeverCachePolicy());

            return foxitLicense;
        }
    }
}
