/*
 * Declares three SelectFHIRClientConfigurations overloads. The first filters by patient and visit
 * context flags with optional add-in Guids, the second fetches one configuration by a single Guid,
 * and the third lists configurations by optional add-in Guids only.
 */
using AppService.Core.Models.AddIn;
using Neo.Core;
using System;
using System.Collections.Generic;
namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAddInFHIRClientService
    {
        System.Collections.Generic.List<AppService.Core.Models.AddIn.FHIRClientConfiguration> SelectFHIRClientConfigurations(ObjectContext objectContext, bool patientContext, bool visitContext, System.Guid[] addInUIds = null);
        AppService.Core.Models.AddIn.FHIRClientConfiguration SelectFHIRClientConfigurations(ObjectContext objectContext, System.Guid addInUId);
        IEnumerable<FHIRClientConfiguration> SelectFHIRClientConfigurations(ObjectContext objectContext, Guid[] addInUIds = null);
    }
}
