namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// A value that represents the verbiage codified as per the directive of the Food and Drug Administration for Prescription drugs and Over-the-counter (OTC) drugs.
    /// </summary>
    public enum FederalLegendCode
    {
        /// <summary>
        /// Rx Only
        /// </summary>
        RxOnly = 1,
        /// <summary>
        /// OTC Only
        /// </summary>
        OTCOnly = 2,
        /// <summary>
        /// Rx and OTC
        /// </summary>
        RxAndOTC = 3,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 9,
    }
}
