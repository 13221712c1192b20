/*
 * A user-defined template's name and whether its required parts are complete.
 */
namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class UserDefinedTemplateDto
    {
        public string Name { get; set; }
        public bool RequiredComplete { get; set; }
    }
}
