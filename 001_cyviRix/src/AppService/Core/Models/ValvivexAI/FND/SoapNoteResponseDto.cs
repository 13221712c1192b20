/*
 * A response wrapper holding one SoapNoteDto: free-text note sections as strings, a confidence
 * string, and lists of diagnoses, medications and services. Diagnoses and both service lists are
 * List<object>, so this type does not fix their element shape. Only Medications is typed.
 */
using System.Collections.Generic;
using AppService.Core.Models.ValvivexAI;

namespace AppService.Core.Models.ValvivexAI.FND
{
    public class SoapNoteResponseDto
    {
        public class SoapNoteDto
        {
            public string CcHpi { get; set; }
            /// <summary>For example "85%".</summary>
            public string ConfidenceLevel { get; set; }
            public List<object> Diagnoses { get; set; }
            public List<MedicationsDto> Medications { get; set; }
            public string PhysicalExam { get; set; }
            public string Plan { get; set; }
            public string ReviewOfSystems { get; set; }
            public List<object> ServicesOrdered { get; set; }
            public List<object> ServicesPerformed { get; set; }
        }

        public SoapNoteResponseDto.SoapNoteDto SoapNote { get; set; }
    }
}
