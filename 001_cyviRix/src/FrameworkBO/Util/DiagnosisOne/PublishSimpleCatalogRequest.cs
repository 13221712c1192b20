/*
 * Builds the public simple catalog service message once, in the constructor, from the arguments.
 * The row gets the code, name and description, and the rule ids are copied element by element into
 * a new array of the same length.
 */
using FrameworkBO.D1_PESService;

namespace FrameworkBO.Util.DiagnosisOne
{
    public class PublishSimpleCatalogRequest
    {
        private readonly PublishSimpleCatalogArguments psca;

        public PublishSimpleCatalogRequest(PublishSimpleCatalogArguments sca)
        {
            this.psca = sca;
            this.PublishPublicSimpleCatalog = Create();
        }

        public publishPublicSimpleCatalog PublishPublicSimpleCatalog { get; private set; }

        /// <summary>
        /// RuleFirstVersionIds must be non-null, since its Length sizes the new array; null
        /// elements are copied as null.
        /// </summary>
        private publishPublicSimpleCatalog Create()
        {
            var result = new publishPublicSimpleCatalog
            {
                d1_public_simple_catalog = new d1_public_simple_catalog
                {
                    d1_public_simple_rule_catalogRow = new d1_public_simple_catalogD1_public_simple_rule_catalogRow
                    {
                        CODE = psca.ProviderCatalogCode,
                        NAME = psca.ProviderCatalogName,
                        DESCRIPTION = psca.ProviderCatalogDescription
                    },
                    RULEFIRSTVERSIONID = new string[psca.RuleFirstVersionIds.Length]

                }
            };

            for (int i = 0; i < psca.RuleFirstVersionIds.Length; i++)
            {               
                result.d1_public_simple_catalog.RULEFIRSTVERSIONID[i] = psca.RuleFirstVersionIds[i];
            }
            
            return result;
        }
    }
}
