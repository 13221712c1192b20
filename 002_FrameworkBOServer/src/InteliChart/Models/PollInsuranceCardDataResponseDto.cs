/*
 * Adds insurance card info to the poll result fields. The list starts as null.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollInsuranceCardDataResponseDto : PollBaseResponse
    {
        public List<IcInsuranceCardInfoDto> InsuranceCardInfo { get; set; }
    }
}
