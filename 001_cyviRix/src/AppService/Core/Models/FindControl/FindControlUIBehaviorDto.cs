namespace AppService.Core.Models.FindControl
{
    public class FindControlUIBehaviorDto
    {
        public object ColumnsConfig { get; set; }
        public object DefaultColumnsConfig { get; set; }
        public string Id { get; set; }
        public object RequiredSearchParameters { get; set; }
        public bool UseGenericOutputFormat { get; set; }
        public FindControlValidationConfigDto ValidationConfig { get; set; }
    }
}
