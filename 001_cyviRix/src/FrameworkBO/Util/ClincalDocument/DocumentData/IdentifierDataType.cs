namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>An instance identifier (CDA II): the assigning authority's OID in Root, the id itself in Extension.</summary>
    public class IdentifierDataType
    {
        public IdentifierDataType() { }
        public IdentifierDataType(string root, string extension = null) { Root = root; Extension = extension; }
        public string Root { get; set; }
        public string Extension { get; set; }
    }
}
