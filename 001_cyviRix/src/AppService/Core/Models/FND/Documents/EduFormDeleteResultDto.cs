/*
 * Member-less type; its instances carry no fields or values.
 */
namespace AppService.Core.Models.FND.Documents
{
    public class EduFormDeleteResultDto
    {
    }
}
