/*
 * Operations for the EPA accelerator: two methods that build post data for a provider or a patient
 * request, and three that return HTML document strings. Every method takes the current user and a
 * Permission predicate, so permission checks go through the delegate the caller supplies.
 */
using Neo.Core;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using AppService.Core.Security;
using System;

namespace cyviRix.FrameworkBO.Interfaces.EPA
{
    /// <summary>
    /// The base logic of the EPA accelerator
    /// </summary>
    public interface IEpaAcceleratorBase
    {
        // Request functions
        bool GetProviderAcceleratorPostData(PRMServerContext serverContext, ICurrentUserBase currentUser, Func<Permission, bool> hasPermission, ObjectContext objectContext, AcceleratorTypes acceleratorType, 
            IEntityObjectList<Provider> providerList, ref string authToken, ref string url, ref string errorMsg);

        /// <summary>
        /// Results come back through the ref parameters authToken, url and errorMsg alongside the
        /// bool return, so callers must pass assigned strings, as C# requires for ref arguments.
        /// </summary>
        bool GetPatientAcceleratorPostData(PRMServerContext serverContext, ICurrentUserBase currentUser, Func<Permission, bool> hasPermission, ObjectContext objectContext, 
            AcceleratorTypes acceleratorType, string patientID, string subscriberID, string payorID, string providerSPI, ref string authToken, ref string url, ref string errorMsg);

        /// <summary>
        /// The three HTML methods share one signature and differ only by name.
        /// </summary>
        string ConnectingHTMLDocument(ICurrentUserBase currentUser, Func<Permission, bool> hasPermission);

        string RequestingTokenHTMLDocument(ICurrentUserBase currentUser, Func<Permission, bool> hasPermission);

        string EmptyHTMLDocument(ICurrentUserBase currentUser, Func<Permission, bool> hasPermission);
    }
}
