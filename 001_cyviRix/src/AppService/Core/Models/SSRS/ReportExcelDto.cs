/*
 * Wraps a file's raw content in a single byte array.
 */
namespace AppService.Core.Models.SSRS
{
    public class ReportExcelDto
    {
        public byte[] File { get; set; }
    }
}
