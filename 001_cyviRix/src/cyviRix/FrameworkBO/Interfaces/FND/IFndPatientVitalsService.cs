using cyviRix.Framework.Context;
using AppService.Core.Models.FND.FndPatientVitals;
using Neo.Core;
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using AppService.Core.Models.FND.PatientVitals;
using AppService.Core.Models.Patients.Results;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    /// <summary>
    /// Reads and edits patient vital signs. Every call runs in the object context it is given.
    /// </summary>
    public interface IFndPatientVitalsService
    {
        /// <summary>
        /// Get Patient vitals.
        /// </summary>
        /// <param name="oc">Neo Object Context.</param>
        /// <param name="maxVisits">Maximum visit in a search.</param>
        /// <param name="restrictedVisitUids">Restricted visit list uid's.</param>
        /// <param name="patientId">Patient uid</param>
        /// <param name="observationDefaultSettingsId">Observation settings uid.</param>
        /// <param name="visitId">Visit uid</param>
        /// <param name="visitTimeSpanId">Visit TimeSpan uid</param>
        /// <returns>List patient vitals.</returns>
        CommandResult<FndPatientVitalsDto> GetPatientVitals(ObjectContext oc, int maxVisits, List<Guid> restrictedVisitUids, Guid patientId, Guid? observationDefaultSettingsId, Guid? visitId, Guid? visitTimeSpanId);

        /// <summary>
        /// Delete patient vitals.
        /// </summary>
        /// <param name="oc">Neo Object Context.</param>
        /// <param name="dto">DeleteVitalsDto</param>
        /// <returns>Bool</returns>
        CommandResult<bool> DeletePatientVitals(ObjectContext oc, DeleteVitalsDto dto);

        /// <summary>
        /// Update patient vitals by column.
        /// </summary>
        /// <param name="oc">Neo Object Context.</param>
        /// <param name="dto">UpdateVitalsDto</param>
        /// <returns>Updated UpdateVitalsDto</returns>
        CommandResult<UpdateVitalsDto> UpdatePatientVitals(ObjectContext oc, UpdateVitalsDto dto);

        /// <summary>
        /// Returns latest vitals for patient
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="patientId"></param>
        /// <param name="observationDefaultSettingId"></param>
        /// <param name="visitDate"></param>
        /// <returns></returns>
        CommandResult<LatestVitalsDto> GetLatestVitals(ObjectContext oc, Guid patientId, Guid? observationDefaultSettingId, DateTime? visitDate);
    }
}
