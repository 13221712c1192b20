/*
 * Fixes the code system identifier and name for gender codes, so callers supply only the code and
 * its display name.
 */
namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>Administrative gender (HL7 AdministrativeGender).</summary>
    public class GenderCode : CodeDataType
    {
        public GenderCode(string code, string displayName) : base(code, displayName, "2.16.840.1.113883.5.1", "AdministrativeGender") { }
    }
}
