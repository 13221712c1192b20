using System;

namespace AppService.Core.Models.Surescripts.RFS
{
    /// <summary>
    /// Represents metric details, e.g. response time, etc...
    /// </summary>
    public class MetricDto
    {
        /// <summary>
        /// Gets or sets the visit date.
        /// </summary>
        /// <value>The visit date.</value>
        public DateTime? VisitDate { get; set; }

        /// <summary>
        /// Gets or sets the start of the request.
        /// </summary>
        /// <value>The request start.</value>
        public DateTime? RequestStart { get; set; }

        /// <summary>
        /// Gets or sets the response end.
        /// </summary>
        /// <value>The response end.</value>
        public DateTime? ResponseEnd { get; set; }

        /// <summary>
        /// Gets or sets the message id.
        /// </summary>
        /// <value>The message id.</value>
        public string MessageId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RFB Button was enabled.
        /// </summary>
        public bool? Available { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RFS formulary was displayed.
        /// </summary>
        public bool? Displayed { get; set; }

        /// <summary>
        /// Gets or sets the id of the Eligibility table record.
        /// </summary>
        public string PatienteRxEligilityID { get; set; }

        /// <summary>
        /// Gets or sets the National Drug Code.
        /// </summary>
        public string NDC { get; set; }

        /// <summary>
        /// Gets or sets the ID of the new prescription.
        /// </summary>
        public string NewRxID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Prescription was eprescribed.
        /// </summary>
        public bool? ePrescribed { get; set; }

        /// <summary>
        /// Gets or sets the Unit of Measure
        /// </summary>
        public string UOM { get; set; }

        /// <summary>
        /// Gets or sets the Id of the NCPDP the request was sent to.
        /// </summary>
        public string NCPDPDID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Prescription was submitted via ePA.
        /// </summary>
        public bool? ePA { get; set; }

        /// <summary>
        /// Gets or sets the ID of the new ePA.
        /// </summary>
        public string ePAID { get; set; }

        /// <summary>
        /// Request, prescriber and patient identifiers for correlating the metric with its request.
        /// </summary>
        public string RequestID { get; set; }

        public string NPI { get; set; }

        public string PatientID { get; set; }

        /// <summary>
        /// Generic substitution fields describe a follow-up substitute request. Start and end are
        /// kept as strings, not dates.
        /// </summary>
        public string GenericSubstituteMessageID { get; set; }

        public string GenericSubstituteStart { get; set; }

        public string GenericSubstituteEnd { get; set; }

        public string GenericSubstituteNDC { get; set; }
    }
}
