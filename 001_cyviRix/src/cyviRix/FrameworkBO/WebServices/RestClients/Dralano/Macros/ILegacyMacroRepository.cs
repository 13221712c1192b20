/*
 * Async reads under a client runtime context, both keyed by patient uid: the patient's macro data
 * as a DTO and the list of macro definitions.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Macros;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano.Macros
{
    public interface ILegacyMacroRepository
    {
        System.Threading.Tasks.Task<MacroPatientDto> GetPatientAsync(IClientRuntimeContext clientRuntimeContext, Guid patientUid);
        System.Threading.Tasks.Task<IList<MacroDefinitionDto>> GetListAsync(IClientRuntimeContext clientRuntimeContext, Guid patientUid);        
    }
}
