namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>A person's name parts; Use is the HL7 name use ("L" legal, "P" pseudonym/alias).</summary>
    public class PersonName
    {
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string Use { get; set; }
    }
}
