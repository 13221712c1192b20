/*
 * Holds three nullable settings, where null means a value was not set.
 */
namespace cyviRix.FrameworkBO.Util
{
    public class MethodParametersData
    {
        public int? FetchSendLimit { get; set; }
        public string TransmissionType { get; set; }

        public bool? IsInitialized { get; set; }
    }

    
}
