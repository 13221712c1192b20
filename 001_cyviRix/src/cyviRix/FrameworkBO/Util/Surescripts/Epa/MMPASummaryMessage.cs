namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>The prior-authorization work-list summary the portal fills in.</summary>
    public class MMPASummaryMessage
    {
    }
}
