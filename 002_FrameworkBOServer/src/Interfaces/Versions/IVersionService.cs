/*
 * Contract for version facts: the API versions, the minimum client and Prm server versions, the
 * Prm DLL version, the feature names, and product versions for a service-layer type.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using AppService.Caching.InMemory;
using AppService.Core.Models.Versions;
using AppService.Core.Services.Users;
using FrameworkBO.MobileLogging;
using FrameworkBO.Util;
using System.Reflection;
using FrameworkBO.Server.Versions;

namespace FrameworkBO.Server.Interfaces.Versions
{
    public interface IVersionService
    {
        IEnumerable<string> GetApiVersions();
        Version GetMinimumClientVersion();
        Version GetMinimumPrmServerVersion();
        ProductVersionsDto GetProductVersions(Type serviceLayerType);
        /// <summary>
        /// This overload adds a clientId to the service-layer type; the one above takes only the
        /// type.
        /// </summary>
        ProductVersionsDto GetProductVersions(Type serviceLayerType, string clientId);
        Version GetPrmDllVersion();
        IEnumerable<string> GetFeatures();
    }
}
