/*
 * Declares two payment entry points, one for a plain payment DTO and one for an appointment built
 * from intake transaction info. Both return a CreatePaymentResponse wrapped in a CommandResult.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    public interface IInteliChartPaymentService
    {
        CommandResult<CreatePaymentResponse> ProcessPayment(PaymentDto payment);
        CommandResult<CreatePaymentResponse> ProcessPaymentForAppointment(IntakeTransactionInfoDto transactionInfo);
    }
}
