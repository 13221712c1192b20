/*
 * Holds an importer name and the content meant for that importer, as two settable strings.
 */
namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public class ImportedMessageDtoXXX
    {
        public string MessageUpdateImporterName { get; set; }
        public string Content { get; set; }
    }
}
