/*
 * Reports the result of deleting one item: a status, the item's Guid and a message.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FindControlDeleteItemResultDto
    {
        public FindControlDeleteItemStatus DeleteItemStatus { get; set; }
        public Guid ItemId { get; set; }
        public string ResultMessage { get; set; }
    }
}
