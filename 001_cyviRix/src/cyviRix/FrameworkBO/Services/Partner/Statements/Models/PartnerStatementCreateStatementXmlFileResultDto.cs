/*
 * Result of an XML file creation request: a success flag, an error text and the batch process
 * name.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    public class PartnerStatementCreateStatementXmlFileResultDto
    {
        public bool IsSuccess { get; set; }

        public string Error { get; set; }

        public string BatchProcessName { get; set; }
    }
}
