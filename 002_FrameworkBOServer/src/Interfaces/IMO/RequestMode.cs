namespace FrameworkBO.Server.Interfaces.IMO
{
    /// <summary>
    /// What an IMO problem list (IPL) request asks for: categorize the problems (the default),
    /// clean them up, or sanitize them (inactive problems included).
    /// </summary>
    public enum RequestMode
    {
        Categorize,
        Clean,
        Sanitize,
        /// <summary>The active problem list's name for Clean.</summary>
        CleanUp = Clean
    }
}
