/*
 * Summary of one patient care plan: Guids for plan, list entry, patient and visit, its name,
 * notes, care team, creation date and time, and a reason given on delete.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.CarePlan
{
    public class CarePlanListItemDto
    {
        public List<CareTeamMemberDto> CareTeam { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public Guid ListCarePlanUid { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid PatientCarePlanUid { get; set; }
        public Guid PatientUid { get; set; }
        public string ReasonForDelete { get; set; }
        public Guid VisitId { get; set; }
    }
}
