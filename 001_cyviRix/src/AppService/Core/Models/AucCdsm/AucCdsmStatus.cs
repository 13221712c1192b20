/*
 * Two states; ButtonHidden is value 0 and so the default.
 */
namespace AppService.Core.Models.AucCdsm
{
    public enum AucCdsmStatus
    {
        ButtonHidden,
        Required
    }
}
