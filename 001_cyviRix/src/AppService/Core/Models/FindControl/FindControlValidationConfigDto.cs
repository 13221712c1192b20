namespace AppService.Core.Models.FindControl
{
    public class FindControlValidationConfigDto
    {
        public object ColumnsValidation { get; set; }
    }
}
