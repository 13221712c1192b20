namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// One configured delete call: which registry entity type it removes, the view listing what to
    /// delete, and the API directory the delete goes to.
    /// </summary>
    public class IcDeleteProcessorDto
    {
        public string OriginalMessageName { get; set; }
        public DeletableRegistryEntityEnum DeletableRegistryEntityType { get; set; }
        public string DeleteView { get; set; }
        public string MessageCategory { get; set; }
        public int ProcessingOrder { get; set; }
        public string DeleteWebApiDirectory { get; set; }
        public string TableName { get; set; }
    }
}
