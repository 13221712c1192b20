namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>Data a section mapper hands to the document builders; each section kind derives from it.</summary>
    public abstract class ClinicalDocumentData
    {
    }
}
