using System;
using cyviRix.FrameworkBO.Services.Insurance;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Appointments {
	/// <summary>
	/// The primary insurance plan of an appointment: the plan of the primary insurance in the account period that covers
	/// the appointment's start; null when the appointment, its account or such a plan is missing.
	/// </summary>
	public class AppointmentService : IAppointmentService {
		public PersonInsurancePlanDto GetPrimaryPersonInsurancePlan(ObjectContext objectContext, Guid appointmentUid) {
			Appointment appointment = new AppointmentFactory(objectContext).FindObject(appointmentUid);
			PersonInsurancePlan plan = appointment?.Account?.GetAccountPeriod(appointment.StartDateTime)?.GetPrimaryInsurance()?.PersonInsurancePlan;
			if (plan == null) {
				return null;
			}
			return new PersonInsurancePlanDto { CopayPrimary = plan.CopayPrimary, CopaySpecialist = plan.CopaySpecialist, CopayOther = plan.CopayOther };
		}
	}
}
