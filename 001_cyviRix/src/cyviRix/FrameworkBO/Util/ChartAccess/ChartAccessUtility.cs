/*
 * All queries read one RestrictedPatientList, which any Load method replaces wholesale. Callers
 * must therefore load for the patients they are about to ask about; a patient left out of the last
 * load shows nothing restricted. Only the patient and visit membership checks consult broken
 * glass, and they ask the subclass afresh on each call. The per-patient item checks and all counts
 * come from the loaded data alone. Nothing here locks the shared state.
 */
namespace cyviRix.FrameworkBO.Util.ChartAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;

    /// <summary>
    /// Answers chart access questions from the restrictions last loaded for the current user. Where the
    /// restrictions come from (the database, for which user, with which charts or visits opened by breaking
    /// the glass) is left to the subclass.
    /// </summary>
    public abstract class ChartAccessUtility : IChartAccessUtility
    {
        /// <summary>
        /// Starts empty, so queries made before any load report nothing restricted and counts of
        /// zero.
        /// </summary>
        private RestrictedPatientList restrictions = new RestrictedPatientList();

        /// <summary>
        /// The loads differ only in which of these queries fills the list. Any of them may return
        /// null, which becomes an empty list.
        /// </summary>
        protected abstract RestrictedPatientList GetOnlyRestrictedObservationOrderUids(List<Guid> patientUids);
        protected abstract RestrictedPatientList GetOnlyRestrictedPatientAndVisitUids(List<Guid> patientUids);
        protected abstract RestrictedPatientList GetRestrictedUidLists(List<Guid> patientUids);
        /// <summary>
        /// Asked at query time rather than load time, so glass broken after a load takes effect
        /// without reloading.
        /// </summary>
        protected abstract bool HasCurrentUserAlreadyBrokenGlassForThisPatientChart(Guid patientUid);
        protected abstract bool HasCurrentUserAlreadyBrokenGlassForThisVisit(Guid visitUid);

        /// <summary>
        /// A one-patient load still replaces everything, so restrictions loaded earlier for other
        /// patients are dropped.
        /// </summary>
        public void LoadOnlyRestrictedObservationOrderUids(Guid patientUid) { Use(GetOnlyRestrictedObservationOrderUids(new List<Guid> { patientUid })); }
        public void LoadOnlyRestrictedPatientAndVisitUids(Guid patientUid) { LoadOnlyRestrictedPatientAndVisitUids(new List<Guid> { patientUid }); }
        public void LoadOnlyRestrictedPatientAndVisitUids(List<Guid> patientUids) { Use(GetOnlyRestrictedPatientAndVisitUids(patientUids)); }
        public void LoadRestrictedUidLists(Guid patientUid) { LoadRestrictedUidLists(new List<Guid> { patientUid }); }
        public void LoadRestrictedUidLists(List<Guid> patientUids) { Use(GetRestrictedUidLists(patientUids)); }

        /// <summary>A later load replaces the restrictions of an earlier one.</summary>
        private void Use(RestrictedPatientList loaded) { restrictions = loaded ?? new RestrictedPatientList(); }

        /// <summary>
        /// Each read returns a new copy, so callers may change it without touching the loaded list.
        /// </summary>
        public List<Guid> GetCopyRestrictedVisitUids { get { return new List<Guid>(restrictions.RestrictedVisitUids); } }
        /// <summary>
        /// These counts include patients and visits whose glass was broken, because they read the
        /// loaded lists directly.
        /// </summary>
        public int NumberOfRestrictedPatients { get { return restrictions.RestrictedPatientUids.Count; } }
        public int NumberOfRestrictedVisits { get { return restrictions.RestrictedVisitUids.Count; } }
        /// <summary>
        /// For example, 2 restricted patients and 3 restricted visits give 5.
        /// </summary>
        public int NumberOfRestrictedPatientsAndVisits { get { return NumberOfRestrictedPatients + NumberOfRestrictedVisits; } }

        public RestrictedPatient GetRestrictedPatient(Guid patientUid) { return restrictions.GetRestrictedPatient(patientUid); }

        /// <summary>A visit that isn't found is not withheld here; the visit decides for its own user.</summary>
        public bool DoesUserHaveAccessToVisit(Guid userUid, Guid visitUid, ObjectContext oc)
        {
            // Reads the visit through oc on every call and ignores the loaded restrictions.
            Visit visit = new VisitFactory(oc).FindObject(visitUid);
            return visit == null || visit.DoesUserHaveAccessToVisit(userUid);
        }

        public List<Guid> GetCopyOfRestrictedRelVisitMedicationUids(Guid patientUid)
        {
            // Returns a copy, so the caller can't change the loaded patient's list; an unknown
            // patient gives an empty list.
            RestrictedPatient patient = GetRestrictedPatient(patientUid);
            return patient == null ? new List<Guid>() : new List<Guid>(patient.RestrictedRelVisitMedicationUids);
        }

        public bool IsRestrictedPatientUid(Guid patientUid)
        {
            // Membership is tested first, so the broken-glass check runs only for patients in the
            // loaded list.
            return restrictions.RestrictedPatientUids.Contains(patientUid) && !HasCurrentUserAlreadyBrokenGlassForThisPatientChart(patientUid);
        }

        public bool IsRestrictedVisitUid(Guid visitUid)
        {
            // Same order as for patients, but with the visit-level broken-glass check.
            return restrictions.RestrictedVisitUids.Contains(visitUid) && !HasCurrentUserAlreadyBrokenGlassForThisVisit(visitUid);
        }

        /// <summary>
        /// These item checks ignore broken glass and answer only from the loaded patient's data;
        /// code9 and code10 are passed through unchanged.
        /// </summary>
        public bool IsRestrictedDiagnosis(Guid patientUid, string code9, string code10) { return Ask(patientUid, p => p.IsRestrictedDiagnosis(code9, code10)); }
        public bool IsRestrictedObservationOrderUid(Guid patientUid, Guid observationOrderUid) { return Ask(patientUid, p => p.IsRestrictedObservationOrderUid(observationOrderUid)); }
        public bool IsRestrictedProcedureUid(Guid patientUid, Guid listProcedureUid) { return Ask(patientUid, p => p.IsRestrictedProcedureUid(listProcedureUid)); }
        public bool IsRestrictedRelVisitMedicationUid(Guid patientUid, Guid visitMedicationUid) { return Ask(patientUid, p => p.IsRestrictedRelVisitMedicationUid(visitMedicationUid)); }
        public bool IsRestrictedRPNResultUid(Guid patientUid, Guid rpnResultUid) { return Ask(patientUid, p => p.IsRestrictedRPNResultUid(rpnResultUid)); }
        public bool IsPrivateRelVisitMedicationUid(Guid patientUid, Guid visitMedicationUid) { return Ask(patientUid, p => p.IsPrivateRelVisitMedicationUid(visitMedicationUid)); }
        public bool IsPrivateVisitUid(Guid patientUid, Guid visitUid) { return Ask(patientUid, p => p.IsPrivateVisitUid(visitUid)); }

        /// <summary>
        /// A patient not in the loaded list gives 0.
        /// </summary>
        public int NumberOfPrivateVisits(Guid patientUid) { return Count(patientUid, p => p.NumberOfPrivateVisits); }
        public int NumberOfRestrictedObservationOrders(Guid patientUid) { return Count(patientUid, p => p.NumberOfRestrictedObservationOrders); }
        public int NumberOfRestrictedRelVisitMedications(Guid patientUid) { return Count(patientUid, p => p.NumberOfRestrictedRelVisitMedications); }

        /// <summary>A patient without loaded restrictions has nothing restricted or private.</summary>
        private bool Ask(Guid patientUid, Func<RestrictedPatient, bool> question)
        {
            RestrictedPatient patient = GetRestrictedPatient(patientUid);
            return patient != null && question(patient);
        }

        /// <summary>
        /// Like Ask but for counts: when no patient is loaded, the result is zero.
        /// </summary>
        private int Count(Guid patientUid, Func<RestrictedPatient, int> count)
        {
            RestrictedPatient patient = GetRestrictedPatient(patientUid);
            return patient == null ? 0 : count(patient);
        }
    }
}
