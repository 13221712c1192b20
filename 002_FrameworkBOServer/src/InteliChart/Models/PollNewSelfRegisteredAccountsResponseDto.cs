/*
 * Adds self-registered accounts to the poll result fields. The list starts as null.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollNewSelfRegisteredAccountsResponseDto : PollBaseResponse
    {
        public List<IcInteliChartAccountDto> SelfRegisteredAccounts { get; set; }
    }
}
