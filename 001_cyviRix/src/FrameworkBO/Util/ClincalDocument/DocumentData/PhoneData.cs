namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>A phone number with the product's phone type and the HL7 telecom use mapped from it.</summary>
    public class PhoneData
    {
        public string Number { get; set; }
        public string Type { get; set; }
        public string Use { get; set; }
    }
}
