namespace FrameworkBO.Server.Versions
{
    /// <summary>
    /// The current row of the database's VersionPRM table.
    /// </summary>
    public class PrmVersions
    {
        public string PRMBuild { get; set; }
        public string PRMVersion { get; set; }
        public int PRMSeq { get; set; }
    }
}
