namespace cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects
{
    public class ManagingOrganization { }

    /// <summary>Document retrieval reply: data holds the document base64-encoded.</summary>
    public class DocumentRetrievalResponse
    {
        public string data { get; set; }
    }
}
