/*
 * Wraps one untyped group object, so this type does not fix its shape.
 */
namespace AppService.Core.Models.Fnd.Attachments
{
    public class AdvancedDirectiveAttachmentGroupDto
    {
        public object AdvancedDirectiveAttachmentGroup { get; set; }
    }
}
