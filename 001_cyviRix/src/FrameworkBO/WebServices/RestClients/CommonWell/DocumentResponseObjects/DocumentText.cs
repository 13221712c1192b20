/*
 * Holds a document's narrative text as a status string and a div string.
 */
namespace FrameworkBO.WebServices.RestClients.CommonWell.DocumentResponseObjects
{
    public class DocumentText
    {
        public string status { get; set; }
        public string div { get; set; }
    }
}
