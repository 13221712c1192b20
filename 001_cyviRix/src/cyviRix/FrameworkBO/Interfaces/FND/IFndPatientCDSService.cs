/*
 * One query returning the CDS rule DTOs for a patient.
 */
using AppService.Core.Models.FND.PatientCDS;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndPatientCDSService
    {
        IEnumerable<PatientCDSDto> GetPatientCDSRules(ObjectContext context, Guid patientId);
    }
}
