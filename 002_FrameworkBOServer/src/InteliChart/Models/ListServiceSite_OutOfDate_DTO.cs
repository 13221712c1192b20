/*
 * Holds one service site with an address, four phone slots, two emails, modification times and
 * deletion fields. Its phone slot layout matches the laboratory list type through IHaveFourPhones.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListServiceSite_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveFourPhones
    {
        public string ExternalID { get; set; }
        
        /// <summary>
        /// The site id is nullable, so a row may carry no site id at all.
        /// </summary>
        public Guid? ServiceSiteUid { get; set; }
        
        public string Name { get; set; }
        
        public string Address { get; set; }
        
        public string PhoneNumber1 { get; set; }
        
        public string PhoneNumber2 { get; set; }
        
        public string PhoneNumber3 { get; set; }

        public string PhoneNumber4 { get; set; }

        public Guid? PhoneType1 { get; set; }
        
        public Guid? PhoneType2 { get; set; }
        
        public Guid? PhoneType3 { get; set; }

        public Guid? PhoneType4 { get; set; }

        public bool Phone1SMSEnabled { get; set; }

        public bool Phone2SMSEnabled { get; set; }

        public bool Phone3SMSEnabled { get; set; }

        public bool Phone4SMSEnabled { get; set; }

        public string Email1 { get; set; }

        public string Email2 { get; set; }
        
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// Each phone slot has its own modification time next to the site-wide LastModifiedDate.
        /// </summary>
        public DateTime Phone1LastModifiedDate { get; set; }

        public DateTime Phone2LastModifiedDate { get; set; }

        public DateTime Phone3LastModifiedDate { get; set; }

        public DateTime Phone4LastModifiedDate { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Deletion is given by an IsDeleted flag plus a separate nullable id. Nothing here keeps
        /// the two consistent.
        /// </summary>
        public Guid? DELETED_ServiceSiteUid { get; set; }

        public Guid? LastModifiedByUid { get; set; }
    }
}
