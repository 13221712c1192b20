/*
 * Maps each of the two payment enums, PaymentType and IntakePaymentType, to a Guid, with one
 * method per enum.
 */
using FrameworkBO.Server.InteliChart.Models;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartPaymentTypeConverter
    {
        Guid ConvertIcPaymentTypeToPaymentTypeUid(PaymentType paymentType);
        Guid ConvertIcIntakePaymentTypeToPaymentTypeUid(IntakePaymentType intakePaymentType);
    }
}
