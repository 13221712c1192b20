/*
 * Three status values; as declared, Exception is zero and so the default.
 */
namespace AppService.Core.Models.Security
{
    public enum AdUserStatus
    {
        Exception,
        InvalidCredentials,
        Success
    }
}
