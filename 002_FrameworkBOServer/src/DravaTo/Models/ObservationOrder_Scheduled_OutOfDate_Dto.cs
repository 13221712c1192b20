/*
 * Flat row for a scheduled lab order, with patient and provider names, order code and description,
 * schedule date and vendor Guids.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ObservationOrder_Scheduled_OutOfDate_DTO
    {
        /// <summary>
        /// The patient is identified by this Guid instead of the PatientExternalId used by the
        /// approved and pending order rows, and this type does not implement IHaveAPatient.
        /// </summary>
        public Guid PatientUid { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderFirstName { get; set; }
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
