/*
 * Wraps a string array named Value, which is null until set.
 */
namespace AppService.Core.Models.Messages.RxChange
{
    public class RxChangeCompareMessageDto
    {
        public string[] Value { get; set; }
    }
}
