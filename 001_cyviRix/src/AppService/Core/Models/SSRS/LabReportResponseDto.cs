/*
 * Raw report bytes returned together with the laboratory's name.
 */
namespace AppService.Core.Models.SSRS
{
    public class LabReportResponseDto
    {
        public byte[] Content { get; set; }
        public string LaboratoryName { get; set; }
    }
}
