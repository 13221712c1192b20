using System.Collections.Generic;
using AppService.Core.Models.FacilityPortal;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The data of a facility portal message (MessageDataXML of Message_Facility_Portal): its thread of messages.</summary>
    public class MessageFacilityPortalData : MessageDataXml
    {
        public List<FacilityPortalMessage> FacilityPortalMessageThread { get; set; } = new List<FacilityPortalMessage>();
    }
}
