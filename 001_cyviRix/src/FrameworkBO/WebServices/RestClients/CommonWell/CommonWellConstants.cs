/*
 * Shared string constants for the CommonWell clients: an OID prefix that ends in a dot, and an API
 * host name.
 */
namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    public class CommonWellConstants
    {
        public static readonly string baseOid = "2.16.840.1.113883.3.8.1.9.5.4.169879.";

        public static readonly string Host = "api.integration.commonwellalliance.lkopera.com";
    }
}
