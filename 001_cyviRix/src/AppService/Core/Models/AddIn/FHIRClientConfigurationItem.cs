/*
 * One configuration entry: a Value with CustomKey and PredefinedKeyId fields and an
 * IsLaunchContext flag.
 */
namespace AppService.Core.Models.AddIn
{
    public class FHIRClientConfigurationItem
    {
        public string CustomKey { get; set; }
        public bool IsLaunchContext { get; set; }
        public string PredefinedKeyId { get; set; }
        public string Value { get; set; }
    }
}
