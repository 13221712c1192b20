/*
 * Declares retrieval of a list of medical device status DTOs through the given object context.
 */
using System.Collections.Generic;
using AppService.Core.Models.History;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface CyviRixlDeviceStatusRepository
    {
        IList<MedicalDeviceStatusDto> GetMedicalDeviceStatuses(ObjectContext objectContext);
    }
}
