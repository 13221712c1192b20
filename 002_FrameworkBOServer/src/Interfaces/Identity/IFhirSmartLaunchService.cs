/*
 * Declares building a SMART on FHIR launch URL for an add-in, returned as a string inside a
 * CommandResult.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Neo.Core;
using System.Text;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Validation;
using AppService.Core.Models.AddIn;
using AppService.Core.Services.Users;
using System.Web;
using FrameworkBO.Server.Identity;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface IFhirSmartLaunchService
    {
        /// <summary>
        /// patientId and visitId are optional and default to null, so a launch URL can be requested
        /// without patient or visit context.
        /// </summary>
        Task<CommandResult<string>> GetSmartFhirLaunchUrl(string addInId, string patientId = null, string visitId = null);
    }
}
