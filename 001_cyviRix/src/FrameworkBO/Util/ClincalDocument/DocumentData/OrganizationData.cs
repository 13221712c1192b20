using System.Collections.Generic;

namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>The practice a document comes from (custodian); TimeZoneOffset is its offset from UTC in hours.</summary>
    public class OrganizationData
    {
        public string CustomerNumber { get; set; }
        public string Name { get; set; }
        public AddressData Address { get; set; }
        public List<PhoneData> PhoneNumbers { get; set; } = new List<PhoneData>();
        public int TimeZoneOffset { get; set; }
    }
}
