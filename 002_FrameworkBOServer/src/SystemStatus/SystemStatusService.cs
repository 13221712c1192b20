/*
 * Produces the outage summary for the client. GetOutagesAsync fetches details through the access
 * layer and has the creator fill missing lists and the current level. When nothing was reported,
 * it swaps in the default stable status. It then flattens the three lists into one ordered list of
 * text and type pairs.
 */
using AppService.Core.Models.SystemStatus;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.SystemStatus;
using Neo.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.Server.SystemStatus
{
    public class SystemStatusService : ISystemStatusService
    {
        private readonly ISystemStatusOutageCreator systemStatusOutageCreator;
        private ISystemStatusOutageAccess systemStatusOutageAccess;

        public ISystemStatusOutageAccess SystemStatusOutageAccess
        {
            get { return systemStatusOutageAccess; }
            set { systemStatusOutageAccess = value; }
        }

        public SystemStatusService(ISystemStatusOutageAccess systemStatusOutageAccess, ISystemStatusOutageCreator systemStatusOutageCreator) {
            this.systemStatusOutageAccess = systemStatusOutageAccess;
            this.systemStatusOutageCreator = systemStatusOutageCreator;
        }

        public async Task<CommandResult<SystemStatusOutagesDto>> GetOutagesAsync(ObjectContext objectContext)
        {
            SystemStatusOutageDetails systemStatusOutageDetails = await systemStatusOutageAccess.GetAsync(objectContext);
            // Must run before IsEmpty, which needs non-null lists. Example: a failed fetch returns
            // empty details, which test as empty once their lists are filled, so they are replaced
            // by the "System is Stable" default.
            systemStatusOutageCreator.SetMissingData(systemStatusOutageDetails);

            if (systemStatusOutageCreator.IsEmpty(systemStatusOutageDetails)) 
            {
                systemStatusOutageDetails = systemStatusOutageCreator.CreateDefaultOutageStatus();
            } 

            return MapOutageDetailsToDto(systemStatusOutageDetails);
        }

        private SystemStatusOutagesDto MapOutageDetailsToDto(SystemStatusOutageDetails outageDetails) {
            return new SystemStatusOutagesDto
            {
                CurrentOutage = outageDetails.CurrentOutage,
                Outages = OrderOutagesByType(outageDetails)
            };
        }

        /// <summary>
        /// The order is Critical, Restored, Caution, which differs from the priority order
        /// SetIndication uses.
        /// </summary>
        private IEnumerable<SystemStatusOutageDto> OrderOutagesByType(SystemStatusOutageDetails outageDetails) {
            List<SystemStatusOutageDto> outages = new List<SystemStatusOutageDto>();
            outages.AddRange(MapDetailToDto(outageDetails.Critical, SystemStatusOutageType.ApplicationIsDown.ToString()));
            outages.AddRange(MapDetailToDto(outageDetails.Restored, SystemStatusOutageType.ApplicationIsAvailable.ToString()));
            outages.AddRange(MapDetailToDto(outageDetails.Caution, SystemStatusOutageType.Caution.ToString()));

            return outages;
        }

        private IEnumerable<SystemStatusOutageDto> MapDetailToDto(IEnumerable<SystemStatusOutageDetail> details, string outageType)
        {
            // Each type string is the enum name lowercased, so ApplicationIsDown becomes
            // "applicationisdown"; ToList builds the list right away.
            return details.Select(detail => new SystemStatusOutageDto
            {
                Text = detail.Text,
                Outage = outageType.ToLower()
            }).ToList();
        }
    }
}
