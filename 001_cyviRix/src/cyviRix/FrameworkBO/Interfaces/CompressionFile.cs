namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// One file to put in an archive: its entry name and contents.
    /// </summary>
    public class CompressionFile
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}
