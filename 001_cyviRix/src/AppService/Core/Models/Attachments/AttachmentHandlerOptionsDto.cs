namespace AppService.Core.Models.Attachments
{
    public class AttachmentHandlerOptionsDto
    {
        public object AutoOpen { get; set; }
        public string Extension { get; set; }
        public object HandlerAQN { get; set; }
    }
}
