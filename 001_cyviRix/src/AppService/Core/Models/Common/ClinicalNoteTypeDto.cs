namespace AppService.Core.Models.Common
{
    public class ClinicalNoteTypeDto
    {
    }
}
