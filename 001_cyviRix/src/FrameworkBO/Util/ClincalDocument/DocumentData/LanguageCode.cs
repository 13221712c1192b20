namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>A language communication code (IETF language tag, e.g. "en").</summary>
    public class LanguageCode : CodeDataType
    {
        public LanguageCode(string code) { Code = code; }
    }
}
