namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// Class to store Request data read from File. 
    /// </summary>
    public class TestRequestData
    {
        /// <summary>
        /// RP = Response Payload; P = Payload; M = MessageText
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Request Type Number (.. Request XXX ..)
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Key and Value hold one named entry read for the request that Type and Number identify.
        /// </summary>
        public string Key { get; set; }

        public string Value { get; set; }        
    }
}
