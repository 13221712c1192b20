/*
 * Declares diagnosis helpers that convert IDiagnosis, CppDiagnosis and VisitDiagnosis records into
 * the common DxDto shape. It also lists a patient's lifelong diagnoses as of a visit date, fetches
 * a user's MFU find-table rows, and tests whether a diagnosis is terminated.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDiagnosisService
    {
        DxDto ConvertFromDiagnosisToDto(IDiagnosis diagnosis);
        DxDto ConvertToDto(CppDiagnosis cppDiagnosis);
        DxDto ConvertToDto(VisitDiagnosis visitDiagnosis);

        IEnumerable<DxDto> GetLifeLongDiagnoses(Patient patient, DateTime visitDate);

        /// <param name="alphaSort">speeds up the query, but causes rows to not be ordered by count.</param>
        IEntityObjectList<RelFindTableMFUDiagnosis> GetMFUForUser(ObjectContext objectContext, Guid userUid, bool alphaSort);

        bool IsDiagnosisTerminated(ObjectContext context, IDiagnosis diagnosis);

    }
}
