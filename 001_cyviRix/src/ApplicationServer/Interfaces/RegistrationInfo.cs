using System;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The site's registration as the job engine reads it from the database: customer, registration server URL,
    /// licence and replication role.
    /// </summary>
    public class RegistrationInfo
    {
        public string CustomerName { get; set; }
        public string CustomerNumber { get; set; }
        public Guid CustomerUid { get; set; }
        public string CustomerLicense { get; set; }
        public bool TestLicense { get; set; }
        public string URL { get; set; }
        public ReplicationMode ReplicationMode { get; set; }
    }

    /// <summary>The database's replication role.</summary>
    public enum ReplicationMode
    {
        None,
        ReplicationServer
    }
}
