namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// What a change-tracking row did to its table row; travels as a short.
    /// </summary>
    public enum ChangeValueOperations : short
    {
        Insert = 0,
        Update = 1,
        Delete = 2,
        INSERT = Insert,
        UPDATE = Update,
        DELETE = Delete,
        Add = Insert,
        Inserted = Insert,
        Updated = Update
    }
}
