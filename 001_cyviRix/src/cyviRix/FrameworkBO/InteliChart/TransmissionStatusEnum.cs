namespace cyviRix.FrameworkBO.InteliChart
{
    /// <summary>
    /// Specifies which transmission status messages to obtain from InteliChart.
    /// </summary>
    public enum TransmissionStatusEnum
    {
        /// <summary>
        /// Message successfully transmitted
        /// </summary>
        SuccessOnly,
        /// <summary>
        /// Message transmission failed
        /// </summary>
        FailureOnly,
        /// <summary>
        /// Return all status messages
        /// </summary>
        Both,
        // The message log's selection criteria name the same choices so.
        Either = Both,
        SuccessfullyTransmitted = SuccessOnly
    }

}
