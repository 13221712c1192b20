/*
 * Six user kinds declared alphabetically, so Employee, not None, is the zero default.
 */
namespace AppService.Core.Models.Security
{
    public enum DralanoUserType
    {
        Employee,
        Facility,
        None,
        Patient,
        Prm,
        User
    }
}
