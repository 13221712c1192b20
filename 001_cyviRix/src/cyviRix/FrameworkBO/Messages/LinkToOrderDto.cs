namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    /// The orders an attachment is being linked to, as ILinkedOrdersService.BuildDescription takes them
    /// (nothing in the code reads a member of it yet).
    /// </summary>
    public class LinkToOrderDto
    {
    }
}
