using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Dralerex.Prescribe.Models.Attributes;
using Dralerex.Prescribe.Models.ServiceContracts;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    /// <summary>
    /// Adds eligibility filters to the paging and sorting of SortedSearchRequest, and every
    /// nullable filter is ignored when unset.
    /// </summary>
    public class EligibilityResponseSearchRequest : SortedSearchRequest
    {
        public long? ID { get; set; }
        
        public int? CustomerID { get; set; }
        
        [MaxLength(50)]
        public string ExternalPatientID { get; set; }
        
        /// <summary>
        /// Holds a list of NPI values to filter on, and it may be null.
        /// </summary>
        public IList<string> Npis { get; set; }
        
        public DateTime? FromDateRequested { get; set; }
        
        public DateTime? ToDateRequested { get; set; }
        
        /// <summary>
        /// SucceededOnly and IncludeRawMessage both default to false when the caller omits them.
        /// </summary>
        public bool SucceededOnly { get; set; }
        
        public bool IncludeRawMessage { get; set; }
        
        /// <summary>
        /// Not sql safe and does not do wild card. Has to be an exact fit.
        /// </summary>
        [MaxLength(35)]
        public string PatientFirstName { get; set; }
        
        /// <summary>
        /// Not sql safe and does not do wild card. Has to be an exact fit.
        /// </summary>
        [MaxLength(35)]
        public string PatientLastName { get; set; }
    }
}
