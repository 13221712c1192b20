/*
 * Record of a service site: name, two address lines, city, state, zip and a type string, plus a
 * remote id, revision, user and nullable created and updated timestamps.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class ServiceSite
    {
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }	
		/// <summary>
		/// Free-form string; no fixed set of values is enforced here.
		/// </summary>
		public string Type { get; set; }
		public string RemoteServiceSiteID { get; set; }
		public DateTime? RemoteCreatedOn { get; set; }
		public DateTime? RemoteUpdatedOn { get; set; }
		public string RemoteRevisionNumber { get; set; }
        public string RemoteUserID { get; set; }
    }
}
