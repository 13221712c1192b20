namespace cyviRix.Framework.Replication
{
    // This is used to get Circular Reference data
    #region IReplicationForeignKey

    public interface IReplicationForeignKey
	{
		/// <summary>
		/// Each row links the inserting table and column to the table and column being selected
		/// from, for circular references.
		/// </summary>
		string ReferencingTableName { get; }	// Table where data will be INSERTED From
		string ReferencingColumnName { get; }	// Column where data will be INSERTED From
		string ReferencedTableName { get; }		// Table that data will be SELECTED From
		string ReferencedColumnName { get; }	// Column that data will be SELECTED From
	}
	#endregion	// IReplicationForeignKey
}
