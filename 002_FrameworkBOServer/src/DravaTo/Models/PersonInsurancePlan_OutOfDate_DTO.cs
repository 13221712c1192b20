/*
 * Flat record of one insurance plan held by a patient: patient identity, plan and person-plan
 * Guids, plan name, group and member ids, copay, name on card, eligibility window, three status
 * flags and last-modified time.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PersonInsurancePlan_OutOfDate_DTO : IHaveAPatient
    {
        public Guid PersonUid { get; set; } // PersonUid
        public bool PatientInactive { get; set; } // PatInactive
        public string PatientFirstName { get; set; } // FirstName
        public string PatientLastName { get; set; } // LastName
        public string PatientExternalId { get; set; } // ExternalId                       
        public Guid PersonInsurancePlanUid { get; set; } // PersonInsurancePlanUid        
        public Guid InsurancePlanUid { get; set; } 
        public string InsurancePlanName { get; set; } 
        public string PlanGroupID { get; set; } // GroupID        
        public string PlanMemberID { get; set; } // MemberID        
        /// <summary>
        /// The copay is kept as text, so no numeric format or currency is enforced.
        /// </summary>
        public string CopayPrimary { get; set; }
        public string NameOnCard { get; set; } // NameOnCard                 
        /// <summary>
        /// Both eligibility bounds are nullable, so an open-ended window can leave either end null.
        /// </summary>
        public DateTime? EligibilityEffectiveDate { get; set; } // EligibilityEffectiveDate                
        public DateTime? EligibilityExpirationDate { get; set; } // EligibilityExpirationDate                 
        /// <summary>
        /// IsActive, IsAvailable and IsPrimary are independent bools, and nothing here prevents any
        /// combination of them.
        /// </summary>
        public bool IsActive { get; set; }     
        public bool IsAvailable { get; set; } // IsAvailable 
        public bool IsPrimary { get; set; } // IsPrimary         
        public DateTime LastModifiedDate { get; set; } // LastModifiedDate
    }
}
