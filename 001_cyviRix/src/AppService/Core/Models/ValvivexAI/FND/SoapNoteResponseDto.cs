using System.Collections.Generic;

namespace AppService.Core.Models.ValvivexAI.FND
{
    public class SoapNoteResponseDto
    {
        public class SoapNoteDto
        {
            public int ConfidenceLevel { get; set; }
            public List<AppService.Core.Models.ValvivexAI.MedicationsDto> Medications { get; set; }
        }

        public SoapNoteResponseDto.SoapNoteDto SoapNote { get; set; }
    }
}
