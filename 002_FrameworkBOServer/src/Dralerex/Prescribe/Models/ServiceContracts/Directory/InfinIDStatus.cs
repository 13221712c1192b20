namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    /// <summary>
    /// Used as a parameter in the PrescriberGrant.
    /// </summary>
    public enum InfinIDStatus
    {
        /// <summary>
        /// Prescriber is not invited for identity proofing service.
        /// </summary>
        NONE,

        /// <summary>
        /// Prescriber is invited for identity proofing service.
        /// </summary>
        INVITED,
        /// <summary>
        /// Identity proofing service has failed.
        /// </summary>
        IDPFAILED,
        /// <summary>
        /// Identity proofing service in progress.
        /// </summary>
        PENDINGVERIFICATION,
        /// <summary>
        /// Identity proofing service Completed.
        /// </summary>
        IDPVERIFIED,
        /// <summary>
        /// Identity proofing service is removed.
        /// </summary>
        REMOVED
    }
}
