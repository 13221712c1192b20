using System;

namespace cyviRix.Framework.Types
{
    /// <summary>
    /// A business object's key and its type name, in a form that serializes.
    /// </summary>
    [Serializable]
    public class SerializeableInstanceUidWithObjectType
    {
        public Guid Uid { get; set; }
        public string ObjectType { get; set; }
    }
}
