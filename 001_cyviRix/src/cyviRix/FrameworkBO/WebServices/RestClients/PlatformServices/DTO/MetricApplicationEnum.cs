/*
 * Application values for metrics: None is 0, and the others are 1 and 2.
 */
using AppService.Core.Models;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO
{
    public enum MetricApplicationEnum
    {
        None = 0,
        Dralano = 1,
        Telehealth = 2
    }
}
