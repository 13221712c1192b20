/*
 * A coded marital status whose code system and code system name are fixed, so callers pass only
 * code and display name.
 */
namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>Marital status (HL7 MaritalStatus).</summary>
    public class MaritalStatus : CodeDataType
    {
        public MaritalStatus(string code, string displayName) : base(code, displayName, "2.16.840.1.113883.5.2", "MaritalStatus") { }
    }
}
