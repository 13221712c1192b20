/*
 * Status values for a note item: add, delete, or whether an update is required.
 */
namespace AppService.Core.Models.AddIn
{
    public enum NoteProcessorStatus
    {
        Add,
        Delete,
        UpdateNotRequired,
        UpdateRequired
    }
}
