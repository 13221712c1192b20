/*
 * Declares restriction and privacy checks for patients, visits, diagnoses, procedures, orders,
 * results and medications. IChartAccessUtilities answers yes-or-no questions by Guid or code and
 * exposes counts, several of them parameterless properties. IChartAccessUtility extends it with
 * Load methods that take one patient Guid or a list of them.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Util.ChartAccess;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Diagnosis replacement results numbered from 1, so the default value 0 names no member.
    /// </summary>
    public enum DxReplacementResults
    {
        Cancel = 1,
        Accepted,
        Replaced
    }

    public interface IChartAccessUtilities
    {
        List<Guid> GetCopyRestrictedVisitUids { get; }
        int NumberOfRestrictedPatients { get; }
        int NumberOfRestrictedPatientsAndVisits { get; }
        int NumberOfRestrictedVisits { get; }
        bool DoesUserHaveAccessToVisit(Guid userUid, Guid visitUid, ObjectContext oc);
        List<Guid> GetCopyOfRestrictedRelVisitMedicationUids(Guid patientUid);
        RestrictedPatient GetRestrictedPatient(Guid patientUid);
        bool IsRestrictedDiagnosis(Guid patientUid, string code9, string code10);
        bool IsRestrictedObservationOrderUid(Guid patientUid, Guid observationOrderUid);
        bool IsRestrictedPatientUid(Guid patientUid);
        bool IsRestrictedProcedureUid(Guid patientUid, Guid listProcedureUid);
        bool IsRestrictedRelVisitMedicationUid(Guid patientUid, Guid visitMedicationUid);
        bool IsRestrictedRPNResultUid(Guid patientUid, Guid rpnResultUid);
        bool IsRestrictedVisitUid(Guid visitUid);
        bool IsPrivateRelVisitMedicationUid(Guid patientUid, Guid visitMedicationUid);
        bool IsPrivateVisitUid(Guid patientUid, Guid visitUid);
        int NumberOfPrivateVisits(Guid patientUid);
        int NumberOfRestrictedObservationOrders(Guid patientUid);
        int NumberOfRestrictedRelVisitMedications(Guid patientUid);
    }

    /// <summary>
    /// Adds the Load overloads, each taking either a single patient Guid or a List of them, to the
    /// query members it inherits.
    /// </summary>
    public interface IChartAccessUtility : IChartAccessUtilities
    {
        void LoadOnlyRestrictedObservationOrderUids(Guid patientUid);
        void LoadOnlyRestrictedPatientAndVisitUids(Guid patientUid);
        void LoadOnlyRestrictedPatientAndVisitUids(List<Guid> patientUids);
        void LoadRestrictedUidLists(Guid patientUid);
        void LoadRestrictedUidLists(List<Guid> patientUids);
    }
}
