namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>An NCPDP SCRIPT message: its header and its body of type <typeparamref name="T"/>.</summary>
    public class RxMessage<T> where T : class
    {
        public RxHeader Header { get; set; }
        public T Body { get; set; }
    }

    /// <summary>The header of an NCPDP SCRIPT message.</summary>
    public class RxHeader
    {
        public string MessageID { get; set; }
        public string RelatesToMessageID { get; set; }
        public string PrescriberOrderNumber { get; set; }
        public string RxReferenceNumber { get; set; }
        public string SentTime { get; set; }
    }
}
