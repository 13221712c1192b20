/*
 * Has the same member list as ObservationOrder_Approved_OutOfDate_DTO but is a separate type for
 * pending orders, so changes to one do not carry over to the other.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ObservationOrder_Pending_OutOfDate_DTO : IHaveAPatient
    {
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientExternalId { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderFirstName { get; set; }
        /// <summary>
        /// Nullable, so a pending order may have no modifying user, while VendorModifyDate still
        /// defaults to DateTime.MinValue.
        /// </summary>
        public Guid? VendorModifyUserId { get; set; }       
        public DateTime VendorModifyDate { get; set; }         
        public Guid VendorLabOrderId { get; set; }
        public Guid VendorEncounterId { get; set; }     
        public string Description { get; set; }      
        public string Code { get; set; }        
        public string CodeSystem { get; set; }     
        public DateTime? ScheduleDate { get; set; }        
        public Guid VendorPersonId { get; set; }
    }
}
