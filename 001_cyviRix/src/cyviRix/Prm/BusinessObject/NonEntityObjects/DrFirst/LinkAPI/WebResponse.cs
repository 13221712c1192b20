namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst.LinkAPI
{
    /// <summary>
    /// The reply of the DrFirst link interface as the outbound interface hands it back: the DrFirst message
    /// XML it carries.
    /// </summary>
    public class WebResponse
    {
        public string Message { get; set; }
    }
}
