/*
 * Holds one laboratory with an address, up to four phones, two emails and an OID. It implements
 * IHaveFourPhones and has the same phone slot properties as the service site list type.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListLaboratory_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveFourPhones
    {
        public Guid LaboratoryUid { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string PhoneNumber1 { get; set; }
        public string PhoneNumber2 { get; set; }
        public string PhoneNumber3 { get; set; }
        public string PhoneNumber4 { get; set; }
        /// <summary>
        /// Each PhoneNumberN pairs with PhoneTypeN and PhoneNSMSEnabled. The type is a nullable id,
        /// so a slot can hold a number with no type.
        /// </summary>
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
        public string OID { get; set; }
        /// <summary>
        /// Three separate modification times, named Lab, Loc and Corp, are kept here rather than
        /// one.
        /// </summary>
        public DateTime LabLastModifiedDate { get; set; }
        public DateTime LocLastModifiedDate { get; set; }
        public DateTime CorpLastModifiedDate { get; set; }
    }
}
