/*
 * Carries only the text description of a category code.
 */
namespace AppService.Core.Models.Financials.Clearinghouse.eMedix
{
    public class CategoryCodeDto
    {
        public string Description { get; set; }
    }
}
