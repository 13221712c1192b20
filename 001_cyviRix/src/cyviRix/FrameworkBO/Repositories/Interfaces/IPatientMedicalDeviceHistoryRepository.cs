/*
 * Declares read queries that return a patient's medical device history as DTO sequences, each
 * query running against an ObjectContext passed in by the caller.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.History;
using cyviRix.FrameworkBO.Repositories.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface IPatientMedicalDeviceHistoryRepository {
		/// <summary>
		/// Results come back as a lazy IEnumerable, so callers that enumerate more than once may
		/// run the query again.
		/// </summary>
		IEnumerable<PatientMedicalDeviceHistoryDto> GetCurrentMedicalDevices(ObjectContext objectContext, MedicalDeviceSearchCommand medicalDeviceSearchCommand);

		IEnumerable<PatientMedicalDeviceHistoryDto> GetMedicalDeviceHistoryByGroupingId(ObjectContext objectContext, Guid patientId, Guid groupingId);
	}
}
