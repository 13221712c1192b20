/*
 * Wraps parameters that are already serialized into a single string.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class IcCreatePayloadParameters
    {
        public string SerializedParameters { get; set; }
    }
}
