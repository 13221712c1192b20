/*
 * Carries settings into ClearGageRepository.SetParameters. That method reads clientID, username,
 * password, key and name for the helper, and environment and prodUrl to choose the mode.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    public class ParametersDTO
    {
        public string clientID { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Any value containing "TEST" (case-sensitive) selects sandbox. Any other non-null value
        /// selects production.
        /// </summary>
        public string environment { get; set; }
        public string key { get; set; }
        public string name { get; set; }
        public string typeOfCall { get; set; }
        public Guid patientUid { get; set; }
        public double amount { get; set; }
        public string subscriptionId { get; set; }
        public string planId { get; set; }
        /// <summary>
        /// Read only when environment does not contain "TEST".
        /// </summary>
        public string prodUrl { get; set; }
    }
}
