namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Wraps the encrypted form of an account id. The poll acknowledgment services skip any update
    /// whose EncryptedValue is null or empty.
    /// </summary>
    public class AccountId
    {
        /// <summary>
        /// This is the AccountId in an encrypted form that is safe to use for exchange between AlnoLix and InteliChart.
        /// </summary>
        public string EncryptedValue { get; set; }
    }
}
