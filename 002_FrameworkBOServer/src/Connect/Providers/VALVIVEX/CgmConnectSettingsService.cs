/*
 * Reads the connection settings from the application database. It opens a named object context,
 * hands it to CgmConnectSettingsUtility.GetSettings, and disposes the context as soon as the
 * settings are returned.
 */
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Providers.CGM;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
    public class CgmConnectSettingsService : ICgmConnectSettingsService
    {
        private readonly IAppServerDbContext _appServerDbContext;

        public CgmConnectSettingsService(IAppServerDbContext appServerDbContext)
        {
            _appServerDbContext = appServerDbContext;
        }

        public CgmConnectApiSettings GetSettings()
        {
            // The using block disposes the context once the settings have been read, so the
            // returned settings object has to be usable without it.
            using (var objCtx = _appServerDbContext.DBContext.GetObjectContext("CgmConnectSettingsService.GetSettings", true))
            {
                return CgmConnectSettingsUtility.GetSettings(objCtx);
            }
        }
    }
}
