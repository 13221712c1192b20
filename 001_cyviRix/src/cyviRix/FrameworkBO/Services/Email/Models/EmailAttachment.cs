namespace cyviRix.FrameworkBO.Services.Email.Models
{
    /// <summary>
    /// A file attached to an email; Content is base64.
    /// </summary>
    public class EmailAttachment
    {
        public string Content { get; set; }

        public string Type { get; set; }

        public string Filename { get; set; }
    }
}
