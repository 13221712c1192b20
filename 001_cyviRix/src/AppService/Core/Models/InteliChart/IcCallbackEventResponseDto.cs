/*
 * Outcome of a callback event: a Success flag and an error message.
 */
namespace AppService.Core.Models.InteliChart
{
    public class IcCallbackEventResponseDto
    {
        public string ErrorMessage { get; set; }
        public bool Success { get; set; }
    }
}
