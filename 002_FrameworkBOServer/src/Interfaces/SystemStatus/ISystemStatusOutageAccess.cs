/*
 * Contract for outage status. It fetches the details asynchronously in an IObjectContextAsync,
 * returns a cached copy synchronously and replaces it through Update. It also hands out the
 * HttpClient and the request for a URL, which implementations use to reach the status source. The
 * connectivity helper is a settable property, so whoever owns the object can replace how headers
 * are attached and responses are read.
 */
using AppService.Core.Models.SystemStatus;
using Ardalis.GuardClauses;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web;
using System.Linq;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using System.Net.Http.Headers;
using FrameworkBO.Server.SystemStatus;

namespace FrameworkBO.Server.Interfaces.SystemStatus
{
    public interface ISystemStatusOutageAccess
    {
        ISystemStatusOutageAccessConnectivity systemStatusOutageAccessConnectivity { get; set; }
        Task<SystemStatusOutageDetails> GetAsync(IObjectContextAsync objectContext);
        SystemStatusOutageDetails GetCachedStatus();
        void Update(SystemStatusOutageDetails outagesDto);
        HttpClient GetHttpClient();
        HttpRequestMessage GetHttpRequest(string url);
    }
}
