namespace cyviRix.Framework.Types
{
    /// <summary>
    /// The kind of base record an entity comes down to: a person or a corporation.
    /// </summary>
    public enum PrmEntityBaseIdentifierType
    {
        Person,
        Corporation
    }
}
