/*
 * Gathers what a telehealth appointment payment flow needs: the practice's client id from the PRM
 * database, a gateway link for an appointment, a patient-portal user built in memory, the copay
 * from the primary insurance plan, the patient balance from the account aggregate, and whether
 * portal payments are on. GetUrl and GetCurrentUser take the client id that GetClientId returns.
 * The only shared state is the three injected services set in the constructor.
 */
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using FrameworkBO.WebServices;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Appointments;
using cyviRix.FrameworkBO.Services.FinancialAggregates;
using cyviRix.FrameworkBO.Repositories.Models.FinancialAggregates;
using cyviRix.FrameworkBO.Services.Insurance;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util {
	public class DralerexTelehealthAppointmentPaymentService : cyviRix.FrameworkBO.Interfaces.IDralerexTelehealthAppointmentPaymentService {
		private readonly IMobileUtil _mobileUtil;
		private readonly IAccountPatientResponsiblePartyAggregateService _accountPatientResponsiblePartyAggregateService;
		private readonly IAppointmentService _appointmentService;

		public DralerexTelehealthAppointmentPaymentService(IMobileUtil mobileUtil, IAccountPatientResponsiblePartyAggregateService accountPatientResponsiblePartyAggregateService, IAppointmentService appointmentService) {
			_mobileUtil = mobileUtil;
			_accountPatientResponsiblePartyAggregateService = accountPatientResponsiblePartyAggregateService;
			_appointmentService = appointmentService;
		}

		public string GetClientId(ObjectContext objectContext) {
			// A new DBContext is built from the SQL store's server and database names, and this
			// cast throws if the context's store is not an ISqlDataStore.
			DBContext dbContext = new DBContext(((ISqlDataStore)objectContext.DbDataStore).DatabaseServer, ((ISqlDataStore)objectContext.DbDataStore).Database);
			string url = MobileUtil.GetClientIdFromPrm(dbContext);
			return url;
		}

		public string GetUrl(string clientId, Guid appointmentUid) {
			var url = _mobileUtil.GetGatewayUrl();
			// No separator is inserted between the gateway URL and this path, so with clientId C
			// and appointment A the result is the gateway URL followed directly by
			// portal/telehealth/C/A/.
			var reqContext = string.Format("portal/telehealth/{0}/{1}/", clientId, appointmentUid);
			string str = url + reqContext;
			return str;
		}

		public CurrentUser GetCurrentUser(string clientId, Guid personUid) {
			string deviceInformation = string.Empty;
			// Each call makes a new random device id, so two calls for the same person yield users
			// with different DeviceId values.
			string deviceId = Guid.NewGuid().ToString();
			CurrentUser currentUser = new CurrentUser() {
				CachePartition = "currentUserContext.CacheKey Stub",
				ClientId = clientId,
				DatabaseName = null,
				DatabaseServer = null,
				DeviceId = deviceId,
				DeviceInformation = deviceInformation,
				UserId = personUid,
				Features = new List<string>(),
				UserType = DralanoUserType.Patient,
				TokenType = TokenType.PatientPortal
			};
			return currentUser;
		}


		public decimal? GetPatientCopay(Appointment appointment) {
			PersonInsurancePlanDto primaryInsurance = _appointmentService.GetPrimaryPersonInsurancePlan(appointment.Context, appointment.AppointmentUid);
			// With no primary plan there is no copay, and callers get null rather than zero.
			if (primaryInsurance == null) {
				return null;
			}

			// Copay column type 2 picks CopayOther and 1 picks CopaySpecialist. Any other value,
			// such as 0, falls back to CopayPrimary.
			switch (appointment.ClaimingProviderCopayColumnTypeID) {
				case 2:
					return primaryInsurance.CopayOther;
				case 1:
					return primaryInsurance.CopaySpecialist;
				default:
					return primaryInsurance.CopayPrimary;
			}
		}

		public decimal GetPatientBalance(Appointment appointment) {
			AccountPatientResponsiblePartyAggregateDto accountPatientResponsiblePartyAggregateDto = _accountPatientResponsiblePartyAggregateService.GetAccountPatientResponsiblePartyAggregate(appointment.Context, appointment.AccountUid);
			// A missing aggregate yields zero, so callers cannot tell an unknown account from one
			// with nothing owed.
			if (accountPatientResponsiblePartyAggregateDto == null) {
				return decimal.Zero;
			}

			return accountPatientResponsiblePartyAggregateDto.PatientBalance;
		}

		public bool GetPatientPortalPaymentsEnabled(ObjectContext objectContext) {
			return ListProductParameter.GetParameterValue<bool>(objectContext, SystemGuid.ProductParameter_PatientPortal_MakeAPayment);
		}
	}
}
