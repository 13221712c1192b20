/*
 * One care team member with name, address, relationship and notes; optional Guids link a person
 * contact, provider or user, null when absent.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class CareTeamMemberDto
    {
        public string Address { get; set; }
        public string FullName { get; set; }
        public string Notes { get; set; }
        public Guid PatientCP_CareTeamUid { get; set; }
        public Guid? PersonContactUid { get; set; }
        public Guid? ProviderUid { get; set; }
        public string Relationship { get; set; }
        public Guid? UserUid { get; set; }
    }
}
