namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Kinds of ledger entries, as stored in the EntryType column of the ledger views.
    /// </summary>
    public enum ledgerEntryTypes
    {
        Superbill = 1
    }
}
