/*
 * Five disposition states; as declared, ApprovedWithChange is zero and so the default.
 */
namespace AppService.Core.Models.RXDisposition
{
    public enum RxDispositionStatus
    {
        ApprovedWithChange,
        Complete,
        Deleted,
        Error,
        InProcess
    }
}
