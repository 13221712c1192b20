/*
 * Returns search rows as an untyped Newtonsoft JArray, with a flag for further rows and the name
 * of the display column.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlResultDto
    {
        public bool AdditionalRows { get; set; }
        public string PrimaryDisplayName { get; set; }
        public Newtonsoft.Json.Linq.JArray Rows { get; set; }
    }
}
