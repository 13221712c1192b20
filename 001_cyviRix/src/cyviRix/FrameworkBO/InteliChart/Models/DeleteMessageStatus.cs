namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Used in the response of deleting a requested synched message
    /// </summary>
    public enum DeleteMessageStatus
    {
        /// <summary>
        /// Success - Message Successfully deleted
        /// </summary>
        Success = 1,
        /// <summary>
        /// VendorId invalid or account is not from this vendor
        /// </summary>
        InvalidVendorId = 2,
        /// <summary>
        /// Could not mark this message as deleted by server due to a unknown service error.
        /// </summary>
        OperationError = 3,
        /// <summary>
        /// Message Id is not valid 
        /// </summary>
        InvalidMessageId = 4,
        /// <summary>
        /// Vendor modified user ID is not valid
        /// </summary>
        InvalidVendorModifyUserId = 5
    }
}
