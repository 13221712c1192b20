namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>A coded value (CDA CE/CS) of a header field: code, display name and its code system.</summary>
    public class CodeDataType
    {
        public CodeDataType() { }
        public CodeDataType(string code, string displayName, string codeSystem, string codeSystemName) { Code = code; DisplayName = displayName; CodeSystem = codeSystem; CodeSystemName = codeSystemName; }
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public string CodeSystem { get; set; }
        public string CodeSystemName { get; set; }
    }
}
