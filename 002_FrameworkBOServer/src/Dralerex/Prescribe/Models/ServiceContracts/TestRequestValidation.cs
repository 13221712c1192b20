namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// Used in TestRequestResponseProvider to compare results.
    /// </summary>
    public class TestRequestValidation<TRequest>
    {
        /// <summary>
        /// Pairs a request object with the raw text it came from, so both can be compared.
        /// </summary>
        public TRequest Request { get; set; }

        public string RawData { get; set; }
    }
}
