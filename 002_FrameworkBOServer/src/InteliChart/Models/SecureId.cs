/*
 * Wraps one encrypted value as a string.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SecureId
    {
        public string EncryptedValue { get; set; }
    }
}
