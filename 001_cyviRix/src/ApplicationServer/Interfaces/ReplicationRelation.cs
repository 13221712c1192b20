using System.Collections.Generic;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A foreign-key step replication follows: the referencing table and column, the referenced table and key, the
    /// key values still to follow, and where it comes in the table sequence.
    /// </summary>
    public class ReplicationRelation
    {
        public string FKTableName { get; set; }
        public string FKColumn { get; set; }
        public string PKTableName { get; set; }
        public string PKColumn { get; set; }
        public List<object> KeyValues { get; set; } = new List<object>();
        public int Sequence { get; set; }
        public bool? ThrottleAttachments { get; set; }
    }
}
