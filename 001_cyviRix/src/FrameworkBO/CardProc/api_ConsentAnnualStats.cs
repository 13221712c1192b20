/*
 * Carries a consent's aggregate charge figures as a data contract, filled when the Stats element
 * of api_ConsentAnnualStatsResponse is deserialized. It holds no logic. Every member is a plain
 * auto-property that DataContractSerializer reads and writes.
 */
using System;

namespace FrameworkBO.CardProc
{
    /// <summary>
    /// The contract name and namespace must match what the service sends, or the incoming elements
    /// will not map onto this class.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "api_ConsentAnnualStats", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_ConsentAnnualStats
    {
        [System.Runtime.Serialization.DataMember] public string FirstChargeAttempt { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        [System.Runtime.Serialization.DataMember] public bool IsEnabled { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal LastChargeAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public string LastChargeAttempt { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal LastSettledAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal LimitLifeTime { get; set; }
        /// <summary>
        /// NumChargeAttempts, NumFailed, NumFailedAttempts, NumOpen and NumSettled travel as
        /// strings, while NumTx is an int, so any arithmetic on the string counts needs parsing
        /// first.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string NumChargeAttempts { get; set; }
        [System.Runtime.Serialization.DataMember] public string NumFailed { get; set; }
        [System.Runtime.Serialization.DataMember] public string NumFailedAttempts { get; set; }
        [System.Runtime.Serialization.DataMember] public string NumOpen { get; set; }
        [System.Runtime.Serialization.DataMember] public string NumSettled { get; set; }
        [System.Runtime.Serialization.DataMember] public int NumTx { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal RemainingInConsent { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal TotalDollarsOpen { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal TotalDollarsSettled { get; set; }
    }
}
