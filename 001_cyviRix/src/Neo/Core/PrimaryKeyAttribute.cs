using System;

namespace Neo.Core
{
    /// <summary>
    /// Names an entity's key column where it isn't &lt;ClassName&gt;Uid, which the entity map takes otherwise: an entity
    /// sharing the key of the one it extends (RawAttachment: AttachmentUid) or keyed under another name
    /// (RelMacroGroupSecurity: MacroGroupSecurityUid).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(string column) { Column = column; }
        public string Column { get; }
    }
}
