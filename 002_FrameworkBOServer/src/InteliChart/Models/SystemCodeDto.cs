/*
 * Pairs a code's name with the code system it belongs to.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SystemCodeDto
    {
        public string Name { get; set; }
        public CodeSystemType CodeSystemType { get; set; }
    }
}
