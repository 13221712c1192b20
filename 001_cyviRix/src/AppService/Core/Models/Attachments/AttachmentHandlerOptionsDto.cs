/*
 * Handling options per extension: a handler value and whether to open automatically.
 */
namespace AppService.Core.Models.Attachments
{
    public class AttachmentHandlerOptionsDto
    {
        public bool AutoOpen { get; set; }
        public string Extension { get; set; }
        public object HandlerAQN { get; set; }
    }
}
