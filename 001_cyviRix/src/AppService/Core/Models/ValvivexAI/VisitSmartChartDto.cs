/*
 * Groups a visit's chart sections. CcHpi, physical exam, review of systems and plan are text
 * sections. Diagnoses, medications and services ordered or performed are lists, which stay null
 * until they are set.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.ValvivexAI
{
    public class VisitSmartChartDto
    {
        public SmartChartStringDto CcHpi { get; set; }
        public List<SmartChartDiagnosisDto> Diagnoses { get; set; }
        public List<SmartChartMedicationsDto> Medications { get; set; }
        public SmartChartStringDto PhysicalExam { get; set; }
        public SmartChartStringDto Plan { get; set; }
        public SmartChartStringDto ReviewOfSystems { get; set; }
        public List<SmartChartServiceOrderedDto> ServicesOrdered { get; set; }
        public List<SmartChartServicePerformedDto> ServicesPerformed { get; set; }
    }
}
