/*
 * Hands out IPdfUtil instances for server code once the shared Foxit singleton has been
 * initialized with a license from the LPP cache. Both CreateAsync overloads await that
 * initialization before constructing a new ServerFoxitService. The overloads differ only in where
 * the object context for the license lookup comes from: one opens its own context from the
 * database context, and the other wraps a context the caller passes in.
 */
using AppService.Frameworks.Core.Extensions;
using Foxit.Common;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Caching;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using cyviRix.FrameworkBO.PDFAttachment;
using Neo.Core;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PDF
{
    public partial class ServerFoxitServiceFactory : IPdfUtilFactory
    {
        private readonly ILPPCache _lppCache;
        private readonly IAppServerDbContext _appServerDbContext;
        /// <summary>
        /// This singleton is shared across factory calls; every CreateAsync awaits its
        /// InitializeAsync before returning a service.
        /// </summary>
        private readonly FoxitSingletonWithLogging _foxitSingleton;
        
        public ServerFoxitServiceFactory(FoxitSingletonWithLogging foxitSingleton, ILPPCache lppCache, IAppServerDbContext appServerDbContext)
        {
            _foxitSingleton = foxitSingleton;
            _lppCache = lppCache;
            _appServerDbContext = appServerDbContext;
        }
        
        public async Task<IPdfUtil> CreateAsync()
        {
            // The license delegate is passed to InitializeAsync rather than run up front, so the
            // singleton itself decides whether to call it.
            await _foxitSingleton.InitializeAsync(async () => 
            {
                // The context opened here belongs to this delegate and is disposed once the
                // license has been read.
                using (var objectContext = _appServerDbContext.GetLazyDefaultObjectContext(nameof(ServerFoxitServiceFactory)))
                {
                    return await _lppCache.FoxitLicense(objectContext).ConfigureAwait(false);
                }
            }).ConfigureAwait(false);

            return new ServerFoxitService();
        }
        
        /// <summary>
        /// The caller keeps ownership of objectContext; it is wrapped as a static lazy value for
        /// the license lookup and is not disposed here.
        /// </summary>
        public async Task<IPdfUtil> CreateAsync(ObjectContext objectContext)
        {
            await _foxitSingleton.InitializeAsync(
                    async () => await _lppCache.FoxitLicense(objectContext.ToStaticDisposableLazy()).ConfigureAwait(false))
                .ConfigureAwait(false);
            return new ServerFoxitService();
        }
    }
}
