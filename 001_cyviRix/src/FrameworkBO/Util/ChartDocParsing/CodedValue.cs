namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// A coded CDA value (code, code system, display name), filled by reflection from the attributes a mapping names;
    /// NullFlavor holds the converted nullFlavor and OriginalText the narrative text a reference points at.
    /// </summary>
    public class CodedValue
    {
        public string Code { get; set; } = "";
        public string CodeSystemIdentifier { get; set; } = "";
        public string CodeSystemName { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string OriginalText { get; set; } = "";
        public string NullFlavor { get; set; } = "";
    }
}
