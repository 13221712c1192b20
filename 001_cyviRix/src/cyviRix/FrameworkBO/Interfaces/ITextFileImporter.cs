using cyviRix.FrameworkBO.Util.Importing;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Imports a text file and returns counts of inserted and updated rows as a tuple.
    /// </summary>
    public interface ITextFileImporter
    {
        (int insertCount, int updateCount) Import(TextFileImportConfig importConfig, ITextFileImportAction importAction);
    }
}
