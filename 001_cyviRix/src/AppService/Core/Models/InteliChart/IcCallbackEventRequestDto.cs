namespace AppService.Core.Models.InteliChart
{
    public class IcCallbackEventRequestDto
    {
        public string VendorId { get; set; }
    }
}
