using System.Collections.Generic;
using AppService.Core.Models.ValvivexAI;

namespace AppService.Core.Models.ValvivexAI.FND
{
    public class SoapNoteResponseDto
    {
        public class SoapNoteDto
        {
            public int ConfidenceLevel { get; set; }
            public List<MedicationsDto> Medications { get; set; }
        }

        public SoapNoteResponseDto.SoapNoteDto SoapNote { get; set; }
    }
}
