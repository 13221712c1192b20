/*
 * Holds one patient's chart-access restrictions as a serializable object. It has a patient-level
 * flag, separate uid lists for restricted visits, history, visit medications, observation orders,
 * RPN results, list procedures and DX history, a list of restricted diagnosis code pairs, and uid
 * lists for private visits and private visit medications. RestrictedPatientList creates these
 * objects and fills them through the list properties, which hand out the live field lists. Callers
 * then ask yes/no questions through the IsRestricted and IsPrivate methods and read the NumberOf
 * counts. Every uid lookup returns false for Guid.Empty, and every count returns zero if its list
 * is null.
 */
namespace cyviRix.FrameworkBO.Util.ChartAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class RestrictedPatient
    {
        #region Fields

        /// <summary>
        /// Patient-level flag. It starts false from the parameterless and single-uid constructors;
        /// RestrictedPatientList sets it after construction and may overwrite it later in
        /// LoadAllItems.
        /// </summary>
        private bool _isRestrictedPatient;
        private Guid _patientUid = Guid.Empty;
        private List<Guid> _restrictedVisitUids = new List<Guid>();
        private List<Guid> _restrictedPatientHistoryUids = new List<Guid>();
        private List<Guid> _restrictedRelVisitMedicationUids = new List<Guid>();
        private List<Guid> _restrictedObservationOrderUids = new List<Guid>();
        private List<Guid> _restrictedRPNResultUids = new List<Guid>();
        private List<Guid> _restrictedListProcedureUids = new List<Guid>();
        private List<Guid> _restrictedPatientDXHistoryUids = new List<Guid>();

        /// <summary>
        /// Private items are kept apart from the restricted lists: they count toward
        /// NumberOfPrivatePatientItems and not toward NumberOfRestrictedPatientItems.
        /// </summary>
        private List<Guid> _privateVisitUids = new List<Guid>();
        private List<Guid> _privateRelVisitMedicationUids = new List<Guid>();

        /// <summary>
        /// Unlike the uid lists, these entries are matched by code text in IsRestrictedDiagnosis.
        /// </summary>
        private List<RestrictedDiagnosis> _restrictedDiagnosis = new List<RestrictedDiagnosis>();

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves PatientUid as Guid.Empty and the patient unrestricted.
        /// </summary>
        public RestrictedPatient()
        {
        }

        /// <summary>
        /// RestrictedPatientList uses this constructor for patients that arrive only through a
        /// restricted or private visit row, and then sets the flag to false explicitly.
        /// </summary>
        public RestrictedPatient(Guid patientUid)
        {
            _patientUid = patientUid;
            _isRestrictedPatient = false;
        }

        public RestrictedPatient(Guid patientUid, bool isRestrictedPatient)
        {
            _patientUid = patientUid;
            _isRestrictedPatient = isRestrictedPatient;
        }

        #endregion

        #region Properties

        public bool IsRestrictedPatient
        {
            get { return _isRestrictedPatient; }
            set { _isRestrictedPatient = value; }
        }

        /// <summary>
        /// Has no setter, so it keeps the constructor value, which is also the key
        /// RestrictedPatientList files this object under.
        /// </summary>
        public Guid PatientUid
        {
            get { return _patientUid; }
        }

        /// <summary>
        /// Guid.Empty is rejected before the lookup, so it never counts as restricted even if it
        /// were in the list. The lookup itself is a linear List.Contains search.
        /// </summary>
        public bool IsRestrictedVisitUid(Guid visitUid)
        {
            if (visitUid == Guid.Empty)
                return false;

            bool isRestricted = false; // default

            if (_restrictedVisitUids != null && _restrictedVisitUids.Contains( visitUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedVisits
        {
            get
            {
                int count = 0;

                if (_restrictedVisitUids == null)
                    count = 0;
                else
                    count = _restrictedVisitUids.Count;

                return count;
            }
        }

        /// <summary>
        /// Returns the live list. RestrictedPatientList adds visit uids to it directly, and
        /// anything a caller adds or removes changes what IsRestrictedVisitUid reports.
        /// </summary>
        public List<Guid> RestrictedVisitUids
        {
            get { return _restrictedVisitUids; }
        }

        /// <summary>
        /// Same lookup pattern as IsRestrictedVisitUid, applied to the history uids that
        /// LoadAllItems fills.
        /// </summary>
        public bool IsRestrictedPatientHistoryUid(Guid patientHistoryUid)
        {
            if (patientHistoryUid == Guid.Empty)
                return false;

            bool isRestricted = false;

            if (_restrictedPatientHistoryUids != null && _restrictedPatientHistoryUids.Contains( patientHistoryUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedPatientHistoryUids
        {
            get
            {
                if (_restrictedPatientHistoryUids == null)
                    return 0;

                return _restrictedPatientHistoryUids.Count;
            }
        }

        public List<Guid> RestrictedPatientHistoryUids
        {
            get { return _restrictedPatientHistoryUids; }
        }

        public bool IsRestrictedRelVisitMedicationUid(Guid visitMedicationUid)
        {
            if (visitMedicationUid == Guid.Empty)
                return false;

            bool isRestricted = false;

            if (_restrictedRelVisitMedicationUids != null && _restrictedRelVisitMedicationUids.Contains( visitMedicationUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedRelVisitMedications
        {
            get
            {
                if (_restrictedRelVisitMedicationUids == null)
                    return 0;

                return _restrictedRelVisitMedicationUids.Count;
            }
        }

        public List<Guid> RestrictedRelVisitMedicationUids
        {
            get { return _restrictedRelVisitMedicationUids; }
        }

        /// <summary>
        /// Null or whitespace codes are normalized to empty strings before matching. An entry
        /// matches when its Code9 equals code9 ignoring case, and either its Code10 also equals
        /// code10 or the requested code10 is empty. For example, with an entry ("A1", "B2"), the
        /// query ("a1", null) matches because code10 becomes empty. The query ("A1", "B3") does not
        /// match, and neither does (null, "B2"), because code9 becomes empty and no longer equals
        /// "A1". The loop stops at the first match.
        /// </summary>
        public bool IsRestrictedDiagnosis(string code9, string code10)
        {
            if (String.IsNullOrWhiteSpace( code9 ))
                code9 = "";

            if (String.IsNullOrWhiteSpace( code10 ))
                code10 = "";

            bool isRestricted = false;

            if (_restrictedDiagnosis != null && _restrictedDiagnosis.Count > 0)
            {
                foreach (RestrictedDiagnosis restDiagnosis in _restrictedDiagnosis)
                {
                    if (String.Compare( restDiagnosis.Code9, code9, StringComparison.OrdinalIgnoreCase ) == 0)
                    {
                        if (String.Compare( restDiagnosis.Code10, code10, StringComparison.OrdinalIgnoreCase ) == 0)
                        {
                            isRestricted = true;
                            break;
                        }
                        else
                        {
                            // Check if code10 is empty
                            if (String.IsNullOrEmpty( code10 ))
                            {
                                isRestricted = true;
                                break;
                            }
                        }
                    }
                }
            }

            return isRestricted;
        }

        public int NumberOfRestrictedDiagnosis
        {
            get
            {
                if (_restrictedDiagnosis != null)
                {
                    return _restrictedDiagnosis.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Live list that LoadAllItems appends to; each entry carries the two codes.
        /// </summary>
        public List<RestrictedDiagnosis> RestrictedDiagnosisList
        {
            get { return _restrictedDiagnosis; }
        }

        public bool IsRestrictedProcedureUid(Guid listProcedureUid)
        {
            if (listProcedureUid == Guid.Empty)
                return false;

            bool isRestricted = false;
            if (_restrictedListProcedureUids != null && _restrictedListProcedureUids.Contains( listProcedureUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedListProcedures
        {
            get
            {
                if (_restrictedListProcedureUids == null)
                    return 0;

                return _restrictedListProcedureUids.Count;
            }
        }

        public List<Guid> RestrictedListProcedureUids
        {
            get { return _restrictedListProcedureUids; }
        }

        /// <summary>
        /// Observation order uids come from either LoadObservationRestrictions or LoadAllItems,
        /// depending on which one RestrictedPatientList ran.
        /// </summary>
        public bool IsRestrictedObservationOrderUid(Guid observationOrderUid)
        {
            if (observationOrderUid == Guid.Empty)
                return false;

            bool isRestricted = false;
            if (_restrictedObservationOrderUids != null && _restrictedObservationOrderUids.Contains( observationOrderUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedObservationOrders
        {
            get
            {
                if (_restrictedObservationOrderUids == null)
                    return 0;

                return _restrictedObservationOrderUids.Count;
            }
        }

        public List<Guid> RestrictedObservationOrderUids
        {
            get { return _restrictedObservationOrderUids; }
        }

        public bool IsRestrictedRPNResultUid(Guid rpnResultUid)
        {
            if (rpnResultUid == Guid.Empty)
                return false;

            bool isRestricted = false;
            if (_restrictedRPNResultUids != null && _restrictedRPNResultUids.Contains( rpnResultUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedRPNResults
        {
            get
            {
                if (_restrictedRPNResultUids == null)
                    return 0;

                return _restrictedRPNResultUids.Count;
            }
        }

        public List<Guid> RestrictedRPNResultUids
        {
            get { return _restrictedRPNResultUids; }
        }

        public bool IsRestrictedPatientDXHistoryUid(Guid patientDXHistoryUid)
        {
            if (patientDXHistoryUid == Guid.Empty)
                return false;

            bool isRestricted = false;
            if (_restrictedPatientDXHistoryUids != null && _restrictedPatientDXHistoryUids.Contains( patientDXHistoryUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfRestrictedPatientDXHistoryUids
        {
            get
            {
                if (_restrictedPatientDXHistoryUids == null)
                    return 0;

                return _restrictedPatientDXHistoryUids.Count;
            }
        }

        public List<Guid> RestrictedPatientDXHistoryUids
        {
            get { return _restrictedPatientDXHistoryUids; }
        }

        /// <summary>
        /// Sums the eight restricted counts and leaves the private ones out. For example, 2
        /// restricted visits and 3 observation orders with everything else empty gives 5. A nonzero
        /// result means some item-level restriction exists, independent of IsRestrictedPatient.
        /// </summary>
        public int NumberOfRestrictedPatientItems
        {
            get
            {
                return NumberOfRestrictedVisits + NumberOfRestrictedPatientHistoryUids + NumberOfRestrictedRelVisitMedications + NumberOfRestrictedDiagnosis + NumberOfRestrictedListProcedures +
                       NumberOfRestrictedObservationOrders + NumberOfRestrictedRPNResults + NumberOfRestrictedPatientDXHistoryUids;
            }
        }

        /// <summary>
        /// Checks only the private-visit list. A visit uid could sit in both the private and the
        /// restricted lists, and this method reports only the former.
        /// </summary>
        public bool IsPrivateVisitUid(Guid visitUid)
        {
            if (visitUid == Guid.Empty)
                return false;

            bool isPrivateVisit = false; // default

            if (_privateVisitUids != null && _privateVisitUids.Contains( visitUid ))
            {
                isPrivateVisit = true;
            }

            return isPrivateVisit;
        }

        public int NumberOfPrivateVisits
        {
            get
            {
                int count = 0;

                if (_privateVisitUids == null)
                    count = 0;
                else
                    count = _privateVisitUids.Count;

                return count;
            }
        }

        public List<Guid> PrivateVisitUids
        {
            get { return _privateVisitUids; }
        }


        /// <summary>
        /// The local is named isRestricted, but the answer comes only from the private medication
        /// list, which LoadAllItems fills from its ninth result table.
        /// </summary>
        public bool IsPrivateRelVisitMedicationUid(Guid visitMedicationUid)
        {
            if (visitMedicationUid == Guid.Empty)
                return false;

            bool isRestricted = false;

            if (_privateRelVisitMedicationUids != null && _privateRelVisitMedicationUids.Contains( visitMedicationUid ))
            {
                isRestricted = true;
            }

            return isRestricted;
        }

        public int NumberOfPrivateRelVisitMedications
        {
            get
            {
                if (_privateRelVisitMedicationUids == null)
                    return 0;

                return _privateRelVisitMedicationUids.Count;
            }
        }

        public List<Guid> PrivateRelVisitMedicationUids
        {
            get { return _privateRelVisitMedicationUids; }
        }

        /// <summary>
        /// Sum of the two private counts; for example, 1 private visit and 2 private medications
        /// gives 3.
        /// </summary>
        public int NumberOfPrivatePatientItems
        {
            get { return NumberOfPrivateVisits + NumberOfPrivateRelVisitMedications; }
        }

        #endregion

        #region RestrictedDiagnosis
        [Serializable]
        public class RestrictedDiagnosis
        {
            /// <summary>
            /// Either code may be an empty string, since LoadAllItems stores String.Empty for a
            /// database null.
            /// </summary>
            public string Code9 { get; set; }
            public string Code10 { get; set; }

            public RestrictedDiagnosis()
            {
            }
        }
        #endregion
    }
}
