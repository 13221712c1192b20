namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>Race (CDC Race and Ethnicity code set).</summary>
    public class RaceCode : CodeDataType
    {
        public RaceCode(string code, string displayName) : base(code, displayName, "2.16.840.1.113883.6.238", "Race & Ethnicity - CDC") { }
    }
}
