using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// Only SourceMessage and ConversionType are marked Required, so the other options fall back to
    /// their defaults when omitted.
    /// </summary>
    public class MessageConversionRequest
    {
        [Required]
        public string SourceMessage { get; set; }
        
        /// <summary>
        /// Optional, and may be left null when no response message goes with the source.
        /// </summary>
        public string ResponseMessage { get; set; }
        
        [Required]
        public ConversionType ConversionType { get; set; }
        
        /// <summary>
        /// Indicates whether the dispensed medication should be included in the conversion.
        /// </summary>
        public bool IncludeDispensedMedication { get; set; }
        
        /// <summary>
        /// Indicates whether the requested medication should be included in the conversion.
        /// </summary>
        public bool IncludeRequestedMedication { get; set; }
        
        /// <summary>
        /// List of specific status sub-codes to be included when the old
        /// medication was changed to a new medication via a change response
        /// message. If no list is provided, all specified status sub-codes will
        /// be included.
        /// </summary>
        public List<string> RxChangeSubCodes { get; set; }
        
        /// <summary>
        /// If set to true, all formatting characters will be removed from file.
        /// </summary>
        public bool RemoveFormatting { get; set; }
    }
}
