namespace AppService.Core.Models.Licenses
{
    public enum RegistrationCustomerLicenseNames
    {
        InteliChartPatientPortal,
        TinyMce
    }
}
