/*
 * Flat record of one patient goal: the patient's names and external id, vendor Guids for person,
 * goal, provider and encounter, and the goal's text and date.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Goal_OutOfDate_DTO : IHaveAPatient
    {
        public string PatientFirstName { get; set; } 
        public string PatientLastName { get; set; } 
        public string PatientExternalId { get; set; }
        public Guid VendorPersonId { get; set; }
        public Guid VendorGoalId { get; set; }
        public string Description { get; set; }
        public DateTime GoalDate { get; set; }
        public Guid? VendorProviderId { get; set; }
        public Guid? VendorEncounterId { get; set; }
        /// <summary>
        /// Records the goal's last change time. It is not nullable, so an unset value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime GoalLastModifiedDateTime { get; set; }
    }
}
