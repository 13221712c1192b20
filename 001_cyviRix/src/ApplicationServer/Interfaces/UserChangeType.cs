namespace ApplicationServer.Interfaces
{
    /// <summary>How a chat room member changed, as sent to the other members.</summary>
    public enum UserChangeType
    {
        Add,
        Update,
        Remove
    }
}
