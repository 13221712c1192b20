/*
 * Order code systems: CPT is 1 and HCPCS follows as 2.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    public enum OrderCodesCodingSystem
    {
        CPT = 1,
        HCPCS
    }
}
