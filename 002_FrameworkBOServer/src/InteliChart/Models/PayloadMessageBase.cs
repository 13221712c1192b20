/*
 * Empty root type that VendorIdBase, and through it every Save DTO, derives from.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class PayloadMessageBase
    {
    }
}
