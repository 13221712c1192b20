namespace AppService.Core.Models.Configuration
{
    public class TileConfigurationDto
    {
        public object Data { get; set; }
        public string TileConfigurationId { get; set; }
        public string TileTypeId { get; set; }
        public string UIConfigurationId { get; set; }
    }
}
