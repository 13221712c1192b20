namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// A value that represents patient gender.
    /// </summary>
    public enum Gender : int
    {
        /// <summary>
        /// Female is 1 and Male is 2, the reverse of the Eligibility Gender; values cannot be cast
        /// between the two.
        /// </summary>
        Female = 1,
        Male = 2,
        Unknown = 3,
    }
}
