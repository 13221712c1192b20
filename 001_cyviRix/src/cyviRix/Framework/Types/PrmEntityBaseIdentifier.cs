using System;

namespace cyviRix.Framework.Types
{
    /// <summary>
    /// The base record (person or corporation) an entity comes down to, by key.
    /// </summary>
    [Serializable]
    public class PrmEntityBaseIdentifier
    {
        public PrmEntityBaseIdentifier() { }

        public PrmEntityBaseIdentifier(Guid uid, PrmEntityBaseIdentifierType baseType)
        {
            Uid = uid;
            BaseType = baseType;
        }

        public Guid Uid { get; set; }

        public PrmEntityBaseIdentifierType BaseType { get; set; }

        /// <summary>The person's key, or Guid.Empty when the base is no person.</summary>
        public Guid GetPersonUid()
        {
            return BaseType == PrmEntityBaseIdentifierType.Person ? Uid : Guid.Empty;
        }

        /// <summary>The corporation's key, or Guid.Empty when the base is no corporation.</summary>
        public Guid GetCorporationUid()
        {
            return BaseType == PrmEntityBaseIdentifierType.Corporation ? Uid : Guid.Empty;
        }

        public Guid GetCoporationUid()
        {
            return GetCorporationUid();
        }

        public override string ToString()
        {
            return BaseType + " " + Uid;
        }
    }
}
