/*
 * Filters by AccountResponsiblePartyUid, ConsentId and MerchId; unset ints read as 0.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualQueryCustomRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public int ConsentId { get; set; }
        public int MerchId { get; set; }
    }
}
