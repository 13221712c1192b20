/*
 * Packs a yearly report: result rows, a total row, a description, the year both as an int and as a
 * string, a version, flags for suspected entries, and a denial setting held as an int.
 */
namespace AppService.Core.Models.HCCDisease
{
    public class HCCDiseaseReportDto
    {
        public bool CanAddSuspected { get; set; }
        public bool ContainsSuspected { get; set; }
        public int DenialResponseConfiguration { get; set; }
        public string Description { get; set; }
        public HCCResultItemDto[] DiseaseResultItem { get; set; }
        public HCCResultItemDto HCCDiseaseTotal { get; set; }
        public bool IsInternalProvider { get; set; }
        public string ReportYear { get; set; }
        public bool ShowHccModelCat { get; set; }
        public string Version { get; set; }
        public int Year { get; set; }
    }
}
