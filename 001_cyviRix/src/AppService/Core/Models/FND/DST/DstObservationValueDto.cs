/*
 * Holds one observation value as two separate strings, Value1 and Value2, unparsed.
 */
namespace AppService.Core.Models.FND.DST
{
    public class DstObservationValueDto
    {
        public string Value1 { get; set; }
        public string Value2 { get; set; }
    }
}
