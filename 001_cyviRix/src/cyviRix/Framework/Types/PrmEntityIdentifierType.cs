namespace cyviRix.Framework.Types
{
    /// <summary>
    /// The kind of record an entity identifier names.
    /// </summary>
    public enum PrmEntityIdentifierType
    {
        Person,
        Patient,
        AccountResponsibleParty
    }
}
