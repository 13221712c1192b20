/*
 * Delete outcomes numbered from CanDelete = 0 by position, so reordering the members changes their
 * values.
 */
namespace AppService.Core.Models.FindControl
{
    public enum FindControlDeleteItemStatus
    {
        CanDelete,
        CannotDelete,
        Deleted,
        Failed,
        InUse,
        NotMergeable,
        Success
    }
}
