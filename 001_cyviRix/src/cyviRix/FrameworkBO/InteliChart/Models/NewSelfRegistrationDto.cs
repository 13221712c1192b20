using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.InteliChart.Models
{

    /// <summary>
    /// This class holds InteliChartAccountDto and PatientGuid in new patient case that work for
    /// both production ad historical result.
    /// </summary>
    public class NewSelfRegistrationDto
    {

        /// <summary>
        /// NewSelfRegistrationDto that holds account data and PatientGuid.
        /// </summary>
        public IcInteliChartAccountDto InteliChartAccountDto { get; set; }

        /// <summary>
        /// Matched PatientGuids.
        /// </summary>
        public List<Guid> MatchedPatientGuids { get; set; } = new List<Guid>();
    }
}
