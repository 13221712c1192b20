using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Validation;
using AppService.Core.Models.Visits;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard
{
    /// <summary>
    /// Despite the name, rows come back as hospital round views, selected by the saved filter id.
    /// </summary>
    public interface IHdExternalPatientService
    {
        /// <summary>
        /// Returns a list of external patients from ViewExternalPatients.
        /// </summary>
        List<ViewHospitalRound> GetExternalPatients(ObjectContext objectContext, Guid externalPatientFilterUid);
    }
}
