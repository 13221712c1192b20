/*
 * Two async uploads of a MetricDto under an object context, one for each application, and each
 * returns a CommandResult task.
 */
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using Neo.Core;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IMetricsRepository
    {
        Task<CommandResult> UploadTelehealthMetric(ObjectContext objectContext, MetricDto metric);
        Task<CommandResult> UploadDralanoMetric(ObjectContext objectContext, MetricDto metric);
    }
}
