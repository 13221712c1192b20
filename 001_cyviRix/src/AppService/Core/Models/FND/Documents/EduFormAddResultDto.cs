/*
 * Has no members; an instance holds nothing beyond its type.
 */
namespace AppService.Core.Models.FND.Documents
{
    public class EduFormAddResultDto
    {
    }
}
