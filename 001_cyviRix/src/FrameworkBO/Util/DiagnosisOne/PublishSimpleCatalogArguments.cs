/*
 * Carries the catalog code, name, description and rule ids that PublishSimpleCatalogRequest copies
 * into the service message.
 */
namespace FrameworkBO.Util.DiagnosisOne
{
    public class PublishSimpleCatalogArguments
    {
        public string ProviderCatalogCode { get; set; }
        public string ProviderCatalogName { get; set; }
        public string ProviderCatalogDescription { get; set; }
        public string[] RuleFirstVersionIds { get; set; }
    }
}
