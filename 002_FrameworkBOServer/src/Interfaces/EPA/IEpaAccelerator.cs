/*
 * Declares one call that gets accelerator post data for a patient. It returns a bool and hands
 * back the auth token, URL and error message through ref parameters, which the caller must assign
 * before making the call.
 */
using AppService.Core.Security;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.EPA;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using FrameworkBO.Server.EPA;

namespace FrameworkBO.Server.Interfaces.EPA
{
    public interface IEpaAccelerator
    {
        bool GetPatientAcceleratorPostData(ICurrentUserBase currentUser, ObjectContext objectContext, AcceleratorTypes acceleratorType, string patientID, string subscriberID, string payorID, string providerSPI, ref string authToken, ref string url, ref string errorMsg);
    }
}
