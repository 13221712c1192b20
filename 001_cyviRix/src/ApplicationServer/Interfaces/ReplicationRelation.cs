using System.Collections.Generic;
using cyviRix.Framework.Replication;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A foreign-key step replication follows: the referencing table and column, the referenced table and key, the
    /// key values still to follow, and where it comes in the table sequence.
    /// </summary>
    public class ReplicationRelation : IReplicationRelation
    {
        public ReplicationRelation()
        {
        }

        public ReplicationRelation(string fkTableName, string fkColumn, string pkTableName, string pkColumn, List<object> keyValues)
            : this(fkTableName, fkColumn, pkTableName, pkColumn, keyValues, 0)
        {
        }

        public ReplicationRelation(string fkTableName, string fkColumn, string pkTableName, string pkColumn, List<object> keyValues, int sequence)
        {
            FKTableName = fkTableName;
            FKColumn = fkColumn;
            PKTableName = pkTableName;
            PKColumn = pkColumn;
            KeyValues = keyValues ?? new List<object>();
            Sequence = sequence;
        }

        public string FKTableName { get; set; }
        public string FKColumn { get; set; }
        public string PKTableName { get; set; }
        public string PKColumn { get; set; }
        public List<object> KeyValues { get; set; } = new List<object>();
        public int Sequence { get; set; }
        public bool? ThrottleAttachments { get; set; }
        public string AttachmentContentColumn { get; set; }
        public int AttachmentContentLimit { get; set; }
    }
}
