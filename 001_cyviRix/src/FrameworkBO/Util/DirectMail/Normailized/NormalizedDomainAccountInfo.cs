/*
 * Describes a Direct domain account and the facility accounts under it. Both carry text
 * timestamps, an active flag, a failed-login count and a success result with a message. Each class
 * offers a static Convert that turns a domain record into an XElement through
 * XElementObjectSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DirectMail.Normailized
{
    [System.Serializable]
    public class NormalizedDomainAccountInfo
    {

        public NormalizedDomainAccountInfo()
        {
            // Facilities starts empty so entries can be appended at once; DirectAccts on the
            // facility class has no initializer and starts null.
            Facilities = new List<NormalizedFacilityAccountInfo>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string AcctCreatedAt { get; set; }
        public string AcctModifiedAt { get; set; }

        public bool Active { get; set; }
        public string AlternativeAddress { get; set; }
        public string LastLoginAttemptAt { get; set; }
        public string LastSuccessfulLoginAt { get; set; }
        /// <summary>
        /// A count here, unlike the string counter in the account listing.
        /// </summary>
        public int NumberOfFailedLoginAttampts { get; set; }

        public string ResponseMessage { get; set; }
        public bool Success { get; set; }

        public List<NormalizedFacilityAccountInfo> Facilities { get; set; }

        /// <summary>
        /// Serializes the given record into an XElement.
        /// </summary>
        public static XElement Convert(NormalizedDomainAccountInfo facilityStatusData)
        {
            XElement xResult = XElementObjectSerializer.ToXElement(facilityStatusData);
            return xResult;
        }
    }


    [System.Serializable]
    public class NormalizedFacilityAccountInfo
    {
        public string FacilityUsername { get; set; }
        public string FacilityAcctDescription { get; set; }
        public string FacilitySubdomain { get; set; }
        public string AcctCreatedAt { get; set; }
        public string AcctModifiedAt { get; set; }

        public string PasswordSetAt { get; set; }
        public bool Active { get; set; }
        public string AlternativeAddress { get; set; }
        public string LastLoginAttemptAt { get; set; }
        public string LastSuccessfulLoginAt { get; set; }
        public int NumberOfFailedLoginAttampts { get; set; }

        public string ResponseMessage { get; set; }
        public bool Success { get; set; }

        public List<ListAcctDirectAddress> DirectAccts { get; set; }

        /// <summary>
        /// Takes the domain-level type, not this facility class, and makes the same call as the
        /// domain class's Convert.
        /// </summary>
        public static XElement Convert(NormalizedDomainAccountInfo facilityStatusData)
        {
            XElement xResult = XElementObjectSerializer.ToXElement(facilityStatusData);
            return xResult;
        }


    }
}
