namespace AppService.Core.Models.Licenses
{
    /// <summary>
    /// Names of the assets a customer licence file can carry.
    /// </summary>
    public static class RegistrationCustomerLicenseNames
    {
        public const string InteliChartPatientPortal = "InteliChartPatientPortal";
        public const string TinyMce = "TinyMce";
    }
}
