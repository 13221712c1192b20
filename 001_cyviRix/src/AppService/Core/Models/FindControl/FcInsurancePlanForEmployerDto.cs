/*
 * Carries only the address of an insurance plan linked to an employer.
 */
namespace AppService.Core.Models.FindControl
{
    public class FcInsurancePlanForEmployerDto
    {
        public FcAddressDto Address { get; set; }
    }
}
