namespace cyviRix
{
    /// <summary>An HL7 partner's settings as the settings tool's form edits them (mapped to and from HL7Partner by name).</summary>
    public class ToolHL7PartnerDto
    {
    }
}
