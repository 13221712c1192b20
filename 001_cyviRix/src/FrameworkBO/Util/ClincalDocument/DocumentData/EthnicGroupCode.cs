namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>Ethnic group (CDC Race and Ethnicity code set).</summary>
    public class EthnicGroupCode : CodeDataType
    {
        public EthnicGroupCode(string code, string displayName) : base(code, displayName, "2.16.840.1.113883.6.238", "Race & Ethnicity - CDC") { }
    }
}
