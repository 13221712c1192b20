/*
 * Declares the FHIR registration flow. It works out the list of RegistrationStep items for given
 * FhirRegistrationData, checks the FHIR license, and creates FhirRegistrationData for a test
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Frameworks.Validation;
using FrameworkBO.Util.NameFormat;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.IntegrationPartner;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FrameworkBO.Server.Identity;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface IFhirRegistrationService
    {
        /// <summary>
        /// Steps are worked out from the data passed in, so the result of CreateTestRegistration
        /// can be given here directly.
        /// </summary>
        Task<List<RegistrationStep>> GetRegistrationSteps(ObjectContext objectContext, FhirRegistrationData data);
        bool IsLicensedForFhir();
        Task<FhirRegistrationData> CreateTestRegistration(ObjectContext objectContext);
    }
}
