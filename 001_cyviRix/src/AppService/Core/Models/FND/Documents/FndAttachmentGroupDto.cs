/*
 * Names an attachment group and its attachment type by string id.
 */
namespace AppService.Core.Models.FND.Documents
{
    public class FndAttachmentGroupDto
    {
        public string AttachmentGroupId { get; set; }
        public string AttachmentTypeId { get; set; }
    }
}
