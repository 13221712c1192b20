namespace FrameworkBO.Util.DirectMail.DirectoryServices
{
    /// <summary>
    /// One Direct address a directory search found, with the name and organization it belongs to.
    /// </summary>
    [System.Serializable]
    public class DirectAddressSearchResultEntry
    {
        public string DirectAddress { get; set; }
        public string Name { get; set; }
        public string Organization { get; set; }
    }
}
