namespace FrameworkBO.Server.Versions
{
    /// <summary>
    /// Which switchable features are on in this database.
    /// </summary>
    public class PrmFeatures
    {
        public bool IsNOWFNCEnabled { get; set; }
        public bool IsSurescriptsPMBCEnabled { get; set; }
        public bool IsSurescriptsRFSEnabled { get; set; }
        public bool IsTerminologyIMOSearchEnabled { get; set; }
    }
}
