/*
 * Identifies a claim clearinghouse by Guid and marks whether it is inactive.
 */
using System;

namespace AppService.Core.Models.Financials.Clearinghouse
{
    public class ClaimClearingHouseDto
    {
        public Guid ClaimClearingHouseUid { get; set; }
        public bool Inactive { get; set; }
    }
}
