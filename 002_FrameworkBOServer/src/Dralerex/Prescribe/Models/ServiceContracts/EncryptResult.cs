/*
 * Outcome of an encryption operation: its type, request and response text, and any error.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class EncryptResult
    {
        public EncryptType Type { get; set; }

        public string Request { get; set; }

        public string Response { get; set; }

        public string Error { get; set; }
    }
}
