using System;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>What a data store context audits: nothing, or also the reads.</summary>
    [Flags]
    public enum AuditModes
    {
        None = 0,
        Read = 1
    }
}
