/*
 * Builds a new MessageFilter on each Create call. It hands the filter the facility portal settings
 * service and database context given to the factory's constructor, so callers get a filter without
 * supplying those dependencies.
 */
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.DesktopFilters;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.FrameworkBO.Util;

namespace FrameworkBO.Server.DesktopFilters
{
    public class MessageFilterFactory : IMessageFilterFactory
    {
        private readonly IFacilityPortalSettingsService _facilityPortalSettingsService;
        private readonly IAppServerDbContext _appServerDbContext;

        public MessageFilterFactory(IFacilityPortalSettingsService facilityPortalSettingsService, IAppServerDbContext appServerDbContext)
        {
            _facilityPortalSettingsService = facilityPortalSettingsService;
            _appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// Each call returns a separate filter instance, but all of them share the same two
        /// injected services.
        /// </summary>
        public MessageFilter Create()
        {
            return new MessageFilter(_facilityPortalSettingsService, _appServerDbContext);
        }
    }
}
