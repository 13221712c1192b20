using System;

namespace cyviRix.Framework.Types
{
    /// <summary>
    /// Names an entity by key and kind, with the base record (person or corporation) it comes down to.
    /// </summary>
    [Serializable]
    public class PrmEntityIdentifier
    {
        public PrmEntityIdentifier() { }

        /// <summary>
        /// A person or patient; its base is the person with the same key.
        /// </summary>
        public PrmEntityIdentifier(Guid uid, PrmEntityIdentifierType entityType)
            : this(uid, entityType, entityType == PrmEntityIdentifierType.AccountResponsibleParty ? null : new PrmEntityBaseIdentifier(uid, PrmEntityBaseIdentifierType.Person))
        {
        }

        public PrmEntityIdentifier(Guid uid, PrmEntityIdentifierType entityType, PrmEntityBaseIdentifier baseIdentifier)
        {
            Uid = uid;
            PrmEntityType = entityType;
            PrmEntityBaseIdentifier = baseIdentifier;
        }

        public Guid Uid { get; set; }

        public PrmEntityIdentifierType PrmEntityType { get; set; }

        public PrmEntityBaseIdentifier PrmEntityBaseIdentifier { get; set; }

        /// <summary>The patient's key when this names a patient; Guid.Empty otherwise.</summary>
        public Guid GetPatientUid()
        {
            return PrmEntityType == PrmEntityIdentifierType.Patient ? Uid : Guid.Empty;
        }

        /// <summary>True when no entity is named (no key).</summary>
        public bool IsUndefined()
        {
            return Uid == Guid.Empty;
        }
    }
}
