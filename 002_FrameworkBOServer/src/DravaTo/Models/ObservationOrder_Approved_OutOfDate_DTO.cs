/*
 * Flat row for one lab order in approved state, with patient and provider names, the order's code
 * and description, and vendor Guids for order, encounter, person and modifying user. Its members
 * match ObservationOrder_Pending_OutOfDate_DTO one for one.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ObservationOrder_Approved_OutOfDate_DTO : IHaveAPatient
    {
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientExternalId { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderFirstName { get; set; }
        public Guid? VendorModifyUserId { get; set; }       
        public DateTime VendorModifyDate { get; set; }         
        public Guid VendorLabOrderId { get; set; }
        public Guid VendorEncounterId { get; set; }     
        public string Description { get; set; }      
        public string Code { get; set; }        
        public string CodeSystem { get; set; }     
        /// <summary>
        /// Nullable, so an order with no schedule date keeps null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? ScheduleDate { get; set; }        
        public Guid VendorPersonId { get; set; }
    }
}
