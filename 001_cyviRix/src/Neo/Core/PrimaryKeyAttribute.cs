using System;

namespace Neo.Core
{
    /// <summary>
    /// Names the key column of an entity that shares the key of the entity it extends, one row for one
    /// (RawAttachment: AttachmentUid), where the entity map would otherwise take &lt;ClassName&gt;Uid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(string column) { Column = column; }
        public string Column { get; }
    }
}
