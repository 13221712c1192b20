/*
 * Declares several read paths for a patient's vitals: comprehensive recent vitals, macro variants,
 * recent results and the latest values. Every call takes an optional observation default setting
 * ID, and several also take an optional visit, lists of restricted visits or custom observation
 * items.
 */
using AppService.Core.Models.FND.FndPatientVitals;
using AppService.Core.Models.Patients.Results;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Patients
{
    public interface IPatientVitalsService
    {
        ComprehensivePatientVitalsDto GetRecentComprehensiveVitals(
            ObjectContext oc,
            Guid patientId,
            bool includeCustom,
            Guid? observationDefaultSettingId,
            Guid? visitId,
            List<Guid> restrictedVisitUids,
            Guid? visitTimespanUid);

        /// <summary>
        /// Unlike the other calls here, this one caps the history with maxVisits and returns a
        /// CommandResult rather than a bare DTO.
        /// </summary>
        CommandResult<FndPatientVitalsDto> GetPatientVitalsForMacro(
            ObjectContext oc,
            int maxVisits,
            List<Guid> restrictedVisitUids,
            List<Guid> customObservationItemUids,
            Guid patientId,
            Guid? observationDefaultSettingId,
            Guid? visitId);

        ComprehensivePatientVitalsDto GetRecentComprehensiveVitalsForMacro(
            ObjectContext oc,
            Guid patientId,
            Guid? observationDefaultSettingId,
            Guid? visitId,
            List<Guid> restrictedVisitUids,
            List<Guid> customObservationItemUids);

        RecentPatientVitalsDto GetRecentPatientVitalsResults(ObjectContext oc, Guid patientId, Guid? observationDefaultSettingId);

        /// <summary>
        /// Anchors on an optional visit date instead of a visit ID.
        /// </summary>
        LatestVitalsDto GetLatestVitals(ObjectContext oc, Guid patientId, Guid? observationDefaultSettingId, DateTime? visitDate);
    }
}
