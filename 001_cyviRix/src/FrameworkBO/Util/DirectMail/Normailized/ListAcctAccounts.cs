/*
 * Mirror an account listing. Each account carries its status, timestamps and counters, all as
 * strings, plus the Direct addresses assigned to it, each with its own timestamps and description.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.DirectMail.Normailized
{
    public class ListAcctAccounts
    {
        /// <summary>
        /// Kept as text rather than bool, as is failedLoginAttempts below.
        /// </summary>
        public string active { get; set; }
        public string alternativeAddress { get; set; }
        public string createdAt { get; set; }
        public string description { get; set; }
        public List<ListAcctDirectAddress> directAddresses { get; set; }
        public string failedLoginAttempts { get; set; }
        public string lastAttempt { get; set; }
        public string lastLogin { get; set; }
        public string modifiedAt { get; set; }
        public string type { get; set; }
        public string username { get; set; }
        public string passwordSetAt { get; set; }
        public string subDomain { get; set; }
    }

    /// <summary>
    /// Marked serializable; NormalizedFacilityAccountInfo, also serializable, holds a list of it.
    /// </summary>
    [System.Serializable]
    public class ListAcctDirectAddress
    {
        public string address { get; set; }
        public string alternativeAddress { get; set; }
        public string createdAt { get; set; }
        public string deletedAt { get; set; }
        public string description { get; set; }
        public string modifiedAt { get; set; }
    }
}
