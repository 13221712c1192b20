/*
 * Exposes the ePA accelerator post-data request on the server by handing it to the shared base
 * implementation. The common service goes to the base constructor. At call time, the database
 * context provider supplies the PRM server context and the security service supplies the
 * permission check, and the base method receives both as arguments.
 */
using AppService.Core.Security;
using FrameworkBO.Server.Interfaces.EPA;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.EPA;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces.Util;

namespace FrameworkBO.Server.EPA
{
    public class EpaAccelerator: EpaAcceleratorBase, IEpaAccelerator
    {
        private readonly ISecurityService _securityService;
        private readonly IAppServerDbContext _dbContextProvider;

        public EpaAccelerator(IEpaCommonService epaCommonService, ISecurityService securityService, IAppServerDbContext dbContextProvider)
            : base(epaCommonService)
        {
            _securityService = securityService;
            _dbContextProvider = dbContextProvider;
        }

        public bool GetPatientAcceleratorPostData(ICurrentUserBase currentUser, ObjectContext objectContext, AcceleratorTypes acceleratorType, string patientID,
            string subscriberID, string payorID, string providerSPI, ref string authToken, ref string url, ref string errorMsg)
        {
            // Whatever permission the base asks about, the callback answers with whether the
            // current user holds AllowToShowEPAAcceleratorInOpenItems. The ref arguments pass
            // straight through, so any values the base assigns to authToken, url and errorMsg
            // reach the caller.
            return base.GetPatientAcceleratorPostData(_dbContextProvider.PrmServerContext, currentUser, permission => _securityService.IsAllowed(currentUser.CurrentUserUid, Permission.AllowToShowEPAAcceleratorInOpenItems), objectContext, acceleratorType, patientID,
                subscriberID, payorID, providerSPI, ref authToken, ref url, ref errorMsg);
        }
    }
}
