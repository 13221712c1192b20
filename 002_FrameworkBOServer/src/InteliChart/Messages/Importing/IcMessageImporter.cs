/*
 * Runs a text-file import by handing the configuration and the injected
 * MessageImporterTextFileImportAction to ITextFileImporter. The total and success counts come back
 * unchanged from that importer, so how items are read and counted is decided there.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.Importing;
using FrameworkBO.Server.InteliChart.Interfaces;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public class IcMessageImporter : IIcMessageImporter
    {
        private readonly ITextFileImporter _textFileImporter;
        private readonly MessageImporterTextFileImportAction _textFileImportAction;

        public IcMessageImporter(
            ITextFileImporter textFileImporter,
            MessageImporterTextFileImportAction textFileImportAction
        )
        {
            _textFileImporter = textFileImporter;
            _textFileImportAction = textFileImportAction;
        }

        public (int totalProcessed, int success) Import(TextFileImportConfig config)
        {
            return _textFileImporter.Import(config, _textFileImportAction);
        }
    }
}
