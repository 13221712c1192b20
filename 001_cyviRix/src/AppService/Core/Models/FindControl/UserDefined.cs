/*
 * Enum with a single member, IsPartlyDefined, whose value is 0.
 */
namespace AppService.Core.Models.FindControl
{
    public enum UserDefined
    {
        IsPartlyDefined
    }
}
