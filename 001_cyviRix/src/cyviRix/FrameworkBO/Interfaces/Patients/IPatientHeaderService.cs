/*
 * Builds a patient's header DTO, and hasLicense is a caller-supplied callback that checks a
 * license by its string key.
 */
using AppService.Core.Models.Patients;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Patients
{
    public interface IPatientHeaderService
    {
        CommandResult<PatientHeaderDto> GetPatientHeader(ObjectContext context, Guid patientId, Guid currentUserUid, Func<string, bool> hasLicense);
    }
}
