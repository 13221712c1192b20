namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A status of Aborted is handled without user action.
    /// </summary>
    public enum CdaActStatus
    {
        Active = 1,
        Cancelled = 2,
        Completed = 3,
        New = 4,
        Normal = 5,
        Aborted = 6, // reject with fatal error (handled automatically in the processor, so the user doesn't have to
        Held = 7,
        Suspended = 8,
        Nullified = 9,
        Obsolete = 10
    }
}
