/*
 * Response listing service-call and error history rows with a NumRecords count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetServiceCallsAndErrorHistoryResponseType
    {
        public int NumRecords { get; set; }
        public ServiceCallsAndErrorHistoryResponseType[] ServiceCallsAndErrorHistory { get; set; }
    }
}
