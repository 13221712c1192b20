/*
 * Display choices for HCC data, numbered 1 to 5, with no zero member.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    public enum HccDefaultDisplay
    {
        ModelCategory = 1,
        CommunityFactors = 2,
        InstitutionFactors = 3,
        NoDetails = 4,
        CategoryValue = 5
    }
}
