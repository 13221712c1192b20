/*
 * Turns incoming InteliChart payments into deposits against an account responsible party.
 * ProcessPayment finds the party by its external account number, while
 * ProcessPaymentForAppointment reaches it through an appointment whose uid arrives as a string.
 * Both build a CreateDepositDto and pass it to the deposit processor inside one object context,
 * save that context only when the deposit succeeds, and return a response describing the deposit.
 */
using System;
using System.Linq;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Financials.DepositProcessing;
using cyviRix.FrameworkBO.Models.Financials.DepositProcessing;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.Infrastructure;

public class InteliChartPaymentService : IInteliChartPaymentService
{
    private readonly IInteliChartPaymentTypeConverter _paymentTypeConverter;
    private readonly IAppServerDbContext _dbContextProvider;
    private readonly IDepositProcessorService _depositProcessorService;

    public InteliChartPaymentService(
        IInteliChartPaymentTypeConverter paymentTypeConverter,
        IAppServerDbContext dbContextProvider,
        IDepositProcessorService depositProcessorService)
    {
        _paymentTypeConverter = paymentTypeConverter;
        _dbContextProvider = dbContextProvider;
        _depositProcessorService = depositProcessorService;
    }

    public CommandResult<CreatePaymentResponse> ProcessPayment(PaymentDto payment)
    {
        using var objectContext = _dbContextProvider.GetDefaultObjectContext();

        // Matches only active parties whose ExternalID equals the account number, which fills the
        // {0} placeholder in the qualifier.
        FetchSpecification<AccountResponsibleParty> fetchSpec = new()
        {
            Qualifier = Qualifier.Format("ExternalID = {0} and Inactive = 0", payment.AccountNumber)
        };

        var arps = objectContext.GetObjects(fetchSpec);

        if (!arps.Any())
            return CommandResult.Failure<CreatePaymentResponse>($"Account Responsible Party Not Found: {payment.AccountNumber}");

        // When several active parties share the external id, the first one returned is used, and
        // the response later reads that same party's Person name.
        var arpUid = arps.First().AccountResponsiblePartyUid;
        var paymentTypeUid = _paymentTypeConverter.ConvertIcPaymentTypeToPaymentTypeUid(payment.Method);

        // For TransactionId 'A17' this reads 'Premium Patient Portal Payment - Transaction Number:
        // A17 - Account Posted Time: ' followed by payment.DateTime in its default string form.
        var comment = $"Premium Patient Portal Payment - Transaction Number: {payment.TransactionId} - Account Posted Time: {payment.DateTime}";

        // Not tied to an appointment (Guid.Empty), and uses the RP oldest-first deposit macro,
        // unlike the visit macro used for appointment payments.
        CreateDepositDto createRequest = new()
        {
            AccountResponsiblePartyUid = arpUid,
            Amount = payment.Amount,
            Comment = comment,
            AppointmentUid = Guid.Empty,
            DepositDate = DateTime.Now,
            CreditCardDefaultBatchUserUid = Guid.Empty,
            DepositMacroUid = SystemGuid.ListDepositMacro_RPOldestFirst,
            PaymentTypeUid = paymentTypeUid,
            ReferenceNumber = payment.TransactionId,
            SuggestedARBatchUid = Guid.Empty
        };

        var depositResult = _depositProcessorService.CreateDeposit(objectContext, createRequest);

        // SaveChanges is called only after a successful deposit; a failed deposit returns its
        // error description without SaveChanges being called.
        if (depositResult.IsSuccess)
        {
            objectContext.SaveChanges();
        }
        else
        {
            return CommandResult.Failure<CreatePaymentResponse>(depositResult.GetErrorDescription());
        }

        // AppliedDate is a new DateTime.Now taken after the save, so it can differ slightly from
        // the deposit's DepositDate.
        return CommandResult.Success(new CreatePaymentResponse
        {
            DepositUid = depositResult.Result,
            AccountResponsiblePartyUid = arpUid,
            AppliedDate = DateTime.Now,
            AccountResponsiblePartyName = arps.First().Person?.FullName ?? string.Empty
        });
    }

    public CommandResult<CreatePaymentResponse> ProcessPaymentForAppointment(IntakeTransactionInfoDto transactionInfo)
    {
        using var objectContext = _dbContextProvider.GetDefaultObjectContext();

        var appointment = GetAppointmentFromExternalAppointmentId(objectContext, transactionInfo.ExternalAppointmentId);

        if (appointment == null)
        {
            return CommandResult.Failure<CreatePaymentResponse>($"Appointment not found from AppointmentId: {transactionInfo.ExternalAppointmentId}");
        }

        // The null-conditional chain turns a missing account into null, which is reported as a
        // missing party instead of throwing.
        var arpUid = appointment?.Account?.AccountResponsiblePartyUid;

        if (arpUid == null)
        {
            return CommandResult.Failure<CreatePaymentResponse>("Account Responsible Party not found");
        }

        // The :C format follows the current culture, so 25.5 becomes '$25.50' under en-US; the
        // date is the short date form of PaymentDate.
        var comment = $"Payment Amount: {transactionInfo.PaymentAmount:C} Payment Date {transactionInfo.PaymentDate.ToShortDateString()} Vendor Payment ID: {transactionInfo.VendorPaymentId}";
        var paymentTypeUid = _paymentTypeConverter.ConvertIcIntakePaymentTypeToPaymentTypeUid(transactionInfo.PaymentMethod);

        // Links the deposit to the appointment and uses the visit deposit macro; VendorPaymentId
        // serves as the reference number.
        CreateDepositDto createRequest = new()
        {
            AccountResponsiblePartyUid = arpUid.Value,
            Amount = transactionInfo.PaymentAmount,
            Comment = comment,
            AppointmentUid = appointment.AppointmentUid,
            DepositDate = DateTime.Now,
            CreditCardDefaultBatchUserUid = Guid.Empty,
            DepositMacroUid = SystemGuid.ListDepositMacro_Visit,
            PaymentTypeUid = paymentTypeUid,
            ReferenceNumber = transactionInfo.VendorPaymentId,
            SuggestedARBatchUid = Guid.Empty
        };

        var depositResult = _depositProcessorService.CreateDeposit(objectContext, createRequest);

        if (depositResult.IsSuccess)
        {
            objectContext.SaveChanges();
        }
        else
        {
            return CommandResult.Failure<CreatePaymentResponse>(depositResult.GetErrorDescription());
        }

        // AppliedDate reuses the request's DepositDate, and VisitUid is the first linked visit's
        // uid, or null when the appointment has none.
        CreatePaymentResponse createPaymentResponse = new()
        {
            DepositUid = depositResult.Result,
            AccountResponsiblePartyUid = arpUid.Value,
            AppliedDate = createRequest.DepositDate,
            AppointmentUid = appointment.AppointmentUid,
            VisitUid = appointment.VisitAppointment?.FirstOrDefault()?.VisitUid,
            AccountResponsiblePartyName = appointment?.Account?.AccountResponsibleParty?.Person?.FullName ?? string.Empty
        };

        return CommandResult.Success(createPaymentResponse);
    }

    private static Appointment GetAppointmentFromExternalAppointmentId(
        ObjectContext objectContext, string externalAppointmentId)
    {
        // The external appointment id must be the appointment's own Guid; any text that does not
        // parse returns null, which the caller reports as not found.
        if (!Guid.TryParse(externalAppointmentId, out var uid))
        {
            return null;
        }
        return objectContext.GetObject<Appointment>(uid);
    }
}
