using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// This is the object for client to provide insurance card information.  
    /// Any piece of information that might cause ambiguity might cause the service to 
    /// disgregard the entire request.
    /// 
    /// For things like PlanNumber, InsuranceProvider that have a field already inside mfPatientPayer, 
    /// </summary>
    public class IcInsuranceCardInfoDto : IIcPatientIntakeUpdateDto
    {
        /// <summary>
        /// This is the vendor's unique number for this person.
        /// </summary>
        public string VendorPersonId { get; set; }


        /// <summary>
        /// This is the vendor's unique number for this practice.
        /// </summary>
        public string VendorPracticeId { get; set; }


        /// <summary>
        /// [OPTIONAL] This is the vendor's unique number for this appointment.
        /// </summary>
        public string VendorAppointmentId { get; set; }


        /// <summary>
        /// [OPTIONAL] vend. for payer
        /// </summary>
        public string InsuranceProviderName { get; set; }


        /// <summary>
        /// Every card field is optional and nullable; no checks are made here.
        /// </summary>
        public string GroupNumber { get; set; }


        public string PlanNumber { get; set; }


        public string PrimaryInsuredName { get; set; }


        public string MemberID { get; set; }


        /// <summary>
        /// Nullable, so a missing date is null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? EffectiveDate { get; set; }


        /// <summary>
        /// VARBINARY(MAX)
        /// </summary>
        public byte[] InsuranceCardFrontImage { get; set; }


        /// <summary>
        /// Defaults to JPEG, so a front image sent without a content type is treated as JPEG.
        /// </summary>
        public string FrontImageContentType { get; set; } = "image/jpeg";


        public string FrontImageResolution { get; set; }


        /// <summary>
        /// VARBINARY(MAX)
        /// </summary>
        public byte[] InsuranceCardBackImage { get; set; }


        /// <summary>
        /// Defaults to JPEG, the same as the front image.
        /// </summary>
        public string BackImageContentType { get; set; } = "image/jpeg";


        public string BackImageResolution { get; set; }


        /// <summary>
        /// Nullable, so null means the capture time is unknown.
        /// </summary>
        public DateTime? CapturedDate { get; set; }


        /// <summary>
        /// Necessary for large group data where individual patient was not identified.
        /// </summary>
        public string PolicyHolderFirstName { get; set; }


        /// <summary>
        /// Necessary for large group data where individual patient was not identified.
        /// </summary>
        public string PolicyHolderLastName { get; set; }
    }
}
