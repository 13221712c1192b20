/*
 * Declares a class with no members, so it carries no data.
 */
namespace AppService.Core.Models.Settings
{
    public class PrintSetDto
    {
    }
}
