namespace AppService.Core.Models.Configuration
{
    public class UIConfigurationDto
    {
        public object Data { get; set; }
        public string DataTypeId { get; set; }
        public object Pk { get; set; }
    }
}
