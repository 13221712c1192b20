/*
 * Declares calls to the Cloverleaf discovery API. They check for, and save, a registered client
 * resource for a client id, each authorized by an access token and run on an async object context.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Frameworks.Validation;
using static cyviRix.Framework.Util.Logging;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using log4net;
using Neo.Core;
using Newtonsoft.Json;
using FrameworkBO.Server.Identity;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface ICloverleafDiscoveryApiRepository
    {
        Task<bool> RegisteredClientResourceExists(IObjectContextAsync objectContextAsync, string accessToken, string clientId);
        /// <summary>
        /// Returns the saved resource as a CloverleafDiscoveryClientResourceResponseDto in a
        /// CommandResult, and couriername is sent along with the client id. The existence check
        /// returns only a bool.
        /// </summary>
        Task<CommandResult<CloverleafDiscoveryClientResourceResponseDto>> SaveClientResource( IObjectContextAsync objectContextAsync, string accessToken, string clientId, string couriername);
    }
}
