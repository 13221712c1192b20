using System.Collections.Generic;

namespace cyviRix.Framework.Replication
{
    /// <summary>One foreign key of the replication rules: the referencing table and column and the table and column they point at.</summary>
    public class ForeignKeyInfo
    {
        public string ReferencingTableName { get; set; }
        public string ReferencingColumnName { get; set; }
        public string ReferencedTableName { get; set; }
        public string ReferencedColumnName { get; set; }
    }

    /// <summary>
    /// Replication rule that holds back large attachment content: the column holding the content's key, the keys to
    /// follow from it (SelectBys), and the columns whose values let the content through (SelectByValueOfs: a null date
    /// or a false flag).
    /// </summary>
    public class AttachmentContentSizeLimit
    {
        public string ReferencingTableName { get; set; }
        public string ReferencingColumnName { get; set; }
        public List<ForeignKeyInfo> SelectBys { get; set; } = new List<ForeignKeyInfo>();
        public List<ForeignKeyInfo> SelectByValueOfs { get; set; } = new List<ForeignKeyInfo>();
    }

    /// <summary>Whether the content of one attachment key is held back: false lets it through; null (undecided) holds it back.</summary>
    public class ContentSizeLimit
    {
        public ContentSizeLimit(object keyValue)
        {
            KeyValue = keyValue;
        }

        public object KeyValue { get; private set; }
        public bool? ThrottleAttachments { get; set; }
    }
}
