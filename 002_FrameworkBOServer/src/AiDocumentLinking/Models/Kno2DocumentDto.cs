namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    /// <summary>
    /// Has no members; it only supplies a type with a public constructor.
    /// </summary>
    public class Kno2DocumentDto
    {
        public Kno2DocumentDto()
        {
        }
    }
}
