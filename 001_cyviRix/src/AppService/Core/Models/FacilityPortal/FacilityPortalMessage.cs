using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class FacilityPortalMessage
    {
        public bool FacilityPortalMessageRead { get; set; }
        public object FromPersons { get; set; }
        public string MessageBody { get; set; }
        public string MessageSubject { get; set; }
        public string MessageThreadId { get; set; }
        public object PatientProgramNames { get; set; }
        public object PracticeProvider { get; set; }
        public bool PrmMessageRead { get; set; }
        public DateTime? SentDateTime { get; set; }
        public string ServiceSiteName { get; set; }
        public object ToPersons { get; set; }
        public object ToUserGroups { get; set; }
        public object UrgencyHtmlColor { get; set; }
        public string UrgencyName { get; set; }
    }
}
