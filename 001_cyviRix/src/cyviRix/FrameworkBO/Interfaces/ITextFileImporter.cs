/*
 * Imports a text file using a config and a per-record action, returning processed and successfully
 * imported counts.
 */
using cyviRix.FrameworkBO.Util.Importing;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ITextFileImporter
    {
        (int processedCount, int importedSuccessfully) Import(TextFileImportConfig importConfig, ITextFileImportAction importAction);
    }
}
