namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Where an HL7 message stands in its partner's send queue (HL7Message.Status).
    /// </summary>
    public enum HL7MessageStatus
    {
        AddedToSendQueue
    }
}
