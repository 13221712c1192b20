/*
 * Declares a visit comment type that has no members.
 */
namespace AppService.Core.Models.FND.VisitComment
{
    public class FndVisitCommentDto
    {
    }
}
