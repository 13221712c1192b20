namespace AppService.Core.Models.Medication
{
    public class SigText
    {
        public string tbEndText { get; set; }
        public string tbPostAction { get; set; }
        public object tbPostDosage { get; set; }
        public string tbPostFrequency { get; set; }
        public object tbPostPRN { get; set; }
        public string tbPostRoute { get; set; }
        public string tbPostUnit { get; set; }
        public string tbStartText { get; set; }
    }
}
