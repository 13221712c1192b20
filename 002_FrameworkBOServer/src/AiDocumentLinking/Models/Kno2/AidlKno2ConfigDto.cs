/*
 * Groups Kno2 product parameters and credentials; both start as fresh instances, so neither is
 * null on a new object.
 */
using static cyviRix.FrameworkBO.Util.IntegrationPartners.Kno2DocumentLinkingCredentialsConfig;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    public class AidlKno2ConfigDto
    {
        public AidlKno2ProductParametersDto ProductParameters { get; set; } = new AidlKno2ProductParametersDto();
        public CredentialsDto Credentials { get; set; } = new CredentialsDto();
    }
}
