/*
 * Charge statistics for one consent: attempt times, last charged and settled amounts, counts of
 * attempts, failures, open and settled items, and open and settled dollar totals.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualStatsResponseType
    {
        public string FirstChargeAttempt { get; set; }
        public int ID { get; set; }
        public bool IsEnabled { get; set; }
        public string LastChargeAttempt { get; set; }
        public decimal LastChargedAmount { get; set; }
        public decimal LastSettledAmount { get; set; }
        public decimal LimitLifeTime { get; set; }
        /// <summary>
        /// These counts are strings while NumTx is an int, so they need parsing before any
        /// arithmetic.
        /// </summary>
        public string NumChargeAttempts { get; set; }
        public string NumFailed { get; set; }
        public string NumFailedAttempts { get; set; }
        public string NumOpen { get; set; }
        public string NumSettled { get; set; }
        public int NumTx { get; set; }
        public decimal RemainingInConsent { get; set; }
        public decimal TotalDollarsOpen { get; set; }
        public decimal TotalDollarsSettled { get; set; }
    }
}
