namespace AppService.Core.Models.ValvivexAI.FND
{
    public class SoapNoteResponseDto
    {
        public class SoapNoteDto
        {
        }

        public SoapNoteResponseDto.SoapNoteDto SoapNote { get; set; }
    }
}
