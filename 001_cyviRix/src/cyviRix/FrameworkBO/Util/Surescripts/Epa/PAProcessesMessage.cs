namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>The prior-authorization processes the portal lists for a patient and prescriber.</summary>
    public class PAProcessesMessage
    {
    }
}
