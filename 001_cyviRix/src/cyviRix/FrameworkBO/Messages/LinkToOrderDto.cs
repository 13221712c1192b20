using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    /// The orders an attachment is being linked to, as ILinkedOrdersService.BuildDescription takes them.
    /// </summary>
    public class LinkToOrderDto
    {
        public IList<string> OrderDescriptions { get; set; }
    }
}
