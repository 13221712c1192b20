/*
 * Holds the settings for one text file import run: whether it runs, which folder and file pattern
 * to scan, whether handled files are kept as copies, and the default names and size limit that go
 * with them.
 */
namespace cyviRix.FrameworkBO.Util.Importing
{
    public class TextFileImportConfig
    {
        public string Name { get; set; }
        public bool ImportEnabled { get; set; }
        public string Path { get; set; }
        public string SearchPattern { get; set; } = "*.json";
        public bool KeepFileOnSuccess { get; set; }
        public bool KeepFileOnError { get; set; }
        public string ImportedFolderName { get; set; } = "ImportedFiles";
        public string ImportErrorFolderName { get; set; } = "ErrorFiles";
        public int MaxFileLength { get; set; } = 50000;
    }
}
