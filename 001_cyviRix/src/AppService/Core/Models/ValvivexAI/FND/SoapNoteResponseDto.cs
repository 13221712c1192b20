namespace AppService.Core.Models.ValvivexAI.FND
{
    public class SoapNoteResponseDto
    {
    }
}
