/*
 * Handles one imported text entry. The entry is parsed as a JSON object: its
 * MessageUpdateImporterName picks the importer through the factory, and its Content is passed to
 * that importer. The importer's boolean result becomes the entry's result.
 */
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.Importing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public class MessageImporterTextFileImportAction : ITextFileImportAction
    {
        private readonly IIcMessageUpdateImporterFactory _messageUpdateImporterFactory;
        private readonly IInteliChartLogger _logger;

        public MessageImporterTextFileImportAction(
            IIcMessageUpdateImporterFactory messageUpdateImporterFactory,
            IInteliChartLogger logger
        )
        {
            _messageUpdateImporterFactory = messageUpdateImporterFactory;
            _logger = logger;
        }

        public bool Perform(string importedContent)
        {
            string importerName;
            string content;

            try
            {
                var jobj = JObject.Parse(importedContent);
                // A missing key gives null through ?. rather than throwing.
                importerName = jobj["MessageUpdateImporterName"]?.ToString();
                // ToString returns a string value as it is but an object value as JSON text, so
                // Content may be a JSON string or a nested object; either way the importer parses
                // it again.
                content = jobj["Content"]?.ToString();
            }
            catch (JsonReaderException ex)
            {
                _logger.Instance().Error("Perform unable to parse imported content.", ex);
                return false;
            }

            // Only parse failures are caught above. Exceptions from the factory lookup or from the
            // importer itself pass on to the caller.
            return _messageUpdateImporterFactory.GetInstance(importerName).Import(content);
        }
    }
}
