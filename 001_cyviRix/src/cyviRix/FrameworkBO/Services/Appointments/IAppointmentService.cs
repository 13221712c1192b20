/*
 * Returns the primary insurance plan of the person on the appointment with the given Guid.
 */
using System;
using cyviRix.FrameworkBO.Services.Insurance;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Appointments {
	public interface IAppointmentService {
		PersonInsurancePlanDto GetPrimaryPersonInsurancePlan(ObjectContext objectContext, Guid appointmentUid);     
	}
}
