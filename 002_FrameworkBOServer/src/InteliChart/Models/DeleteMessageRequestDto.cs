namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Asks the portal to delete a message, named by its portal id.
    /// </summary>
    public class DeleteMessageRequestDto : VendorIdBase
    {
        public EncryptedMessageId MessageId { get; set; }
    }

    /// <summary>
    /// A portal message id in its encrypted form.
    /// </summary>
    public class EncryptedMessageId
    {
        public string EncryptedValue { get; set; }
    }
}
