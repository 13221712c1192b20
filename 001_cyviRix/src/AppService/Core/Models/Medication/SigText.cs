using AppService.Core.Models.AppointmentQueue;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.Metric;

namespace AppService.Core.Models.Medication
{
    public class SigText
    {
        public DstDxTextDto tbEndText { get; set; }
        public ActionMenuDetailsDto tbPostAction { get; set; }
        public PostTutorialMetricDto tbPostDosage { get; set; }
        public PostTutorialMetricDto tbPostFrequency { get; set; }
        public CurrentUserDPNSettingsDto tbPostPRN { get; set; }
        public PostTutorialMetricDto tbPostRoute { get; set; }
        public PostTutorialMetricDto tbPostUnit { get; set; }
        public DstDxTextDto tbStartText { get; set; }
    }
}
