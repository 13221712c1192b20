/*
 * Describes one facility-portal message in a thread: sender and recipient persons, recipient user
 * groups, subject, body, urgency name and colour, and the patient programs, service site and
 * provider it concerns. Its three lists start empty, so a new instance can be appended to without
 * a null check.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FacilityPortal
{
    public class FacilityPortalMessage
    {
        /// <summary>
        /// Read state is kept in two separate flags, this one and PrmMessageRead, and nothing here
        /// keeps them in step.
        /// </summary>
        public bool FacilityPortalMessageRead { get; set; }
        public List<FacilityPortalMessagePerson> FromPersons { get; set; } = new List<FacilityPortalMessagePerson>();
        public string MessageBody { get; set; }
        public string MessageSubject { get; set; }
        /// <summary>
        /// The thread is keyed by an int, unlike the Guid ids used elsewhere.
        /// </summary>
        public int MessageThreadId { get; set; }
        public List<string> PatientProgramNames { get; set; } = new List<string>();
        public string PracticeProvider { get; set; }
        public bool PrmMessageRead { get; set; }
        public DateTime? SentDateTime { get; set; }
        public string ServiceSiteName { get; set; }
        public List<FacilityPortalMessagePerson> ToPersons { get; set; } = new List<FacilityPortalMessagePerson>();
        public List<FacilityPortalMessageUserGroup> ToUserGroups { get; set; } = new List<FacilityPortalMessageUserGroup>();
        public string UrgencyHtmlColor { get; set; }
        public string UrgencyName { get; set; }
    }
}
