/*
 * Terminology modules; only ImoProblemSearch, numbered 1, is defined.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    public enum Module
    {
        ImoProblemSearch = 1
    }
}
