namespace AppService.Core.Models.Security
{
    public enum TokenType
    {
        Add,
        Administrator,
        DralanoNowUser,
        Edit,
        FacilityPortalUser,
        JobService,
        None,
        PatientPortal,
        PrmUser,
        Provider,
        PublicPoolToken,
        User,
        View
    }
}
