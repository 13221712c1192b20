namespace AppService.Core.Models.AddIn
{
    public class FHIRClientConfigurationItem
    {
        public string PredefinedKeyId { get; set; }
    }
}
