namespace AppService.Core.Models.FindControl
{
    public class FcInsurancePlanForEmployerDto
    {
        public string Address { get; set; }
    }
}
