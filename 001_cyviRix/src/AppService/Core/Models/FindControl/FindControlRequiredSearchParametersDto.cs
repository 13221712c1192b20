namespace AppService.Core.Models.FindControl
{
    public class FindControlRequiredSearchParametersDto
    {
        public string RequiredSearchParameters { get; set; }
    }
}
