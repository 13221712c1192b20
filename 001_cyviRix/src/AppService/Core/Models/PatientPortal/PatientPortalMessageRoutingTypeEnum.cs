/*
 * Routing targets for portal messages; Practice is zero and therefore the default.
 */
namespace AppService.Core.Models.PatientPortal
{
    public enum PatientPortalMessageRoutingTypeEnum
    {
        Practice,
        Provider,
        Providers,
        ServiceSite
    }
}
