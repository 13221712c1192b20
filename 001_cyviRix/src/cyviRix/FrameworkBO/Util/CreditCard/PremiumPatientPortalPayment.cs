/*
 * Applies a premium patient-portal payment through the CreditCardBase workflow. The constructor
 * hands the base class its operation names, the request message and the database context.
 * ApplyPaymentToDralano starts the workflow log, then delegates to the base overload with the
 * DTO's fields and returns the resulting deposit Guid.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Util.CreditCard;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Models.Util.CreditCard;
using cyviRix.Prm.BusinessObject;
using Neo.Extensions;
using System;

namespace cyviRix.FrameworkBO.Util.CreditCard
{
    public class PremiumPatientPortalPayment : CreditCardBase
    {
        private readonly IDBContext _iDbContext;

        public PremiumPatientPortalPayment(IDBContext iDbContext, string requestMessage)
            : base(nameof(CreditCardBase), nameof(ApplyPaymentToDralano), requestMessage, iDbContext)
        {
            this._iDbContext = iDbContext;
        }

        public Guid ApplyPaymentToDralano(ApplyPaymentDto applyPaymentDto)
        {
            InitializeWorkFlowLog(applyPaymentDto, "Apply Premium Patient Portal Payment To Dralano");

            Guid depositUid = ApplyPaymentToDralano(applyPaymentDto.AccountResponsiblePartyUid, applyPaymentDto.Amount, applyPaymentDto.ExternalTransactionId, applyPaymentDto.Notes, applyPaymentDto.PaymentTypeUid);
            return depositUid;
        }
    }
}
