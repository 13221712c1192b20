/*
 * Imports messages per a text file config, returning processed and successful counts.
 */
using cyviRix.FrameworkBO.Util.Importing;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcMessageImporter
    {
        (int totalProcessed, int success) Import(TextFileImportConfig config);
    }
}
