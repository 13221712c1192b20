/*
 * Builds, for one user and a set of patients, a dictionary of RestrictedPatient keyed by patient
 * uid, plus flat uid lists spanning all of them. LoadRestrictions is the entry point. It calls the
 * GetRestrictedPatientAndVisitUids procedure, reads up to three result tables (restricted
 * patients, restricted visits, private visits) and skips broken-glass uids. It can then fill
 * per-patient item lists, either every kind through LoadAllItems or only observation orders
 * through LoadObservationRestrictions; each makes one database call per dictionary patient.
 * Loading twice into one instance with a repeated patient uid makes Dictionary.Add throw.
 */
namespace cyviRix.FrameworkBO.Util.ChartAccess
{
    using System;
    using System.Collections.Generic;

    using Neo.Core;

    [Serializable]
    public class RestrictedPatientList
    {
        #region Fields

        /// <summary>
        /// Holds every patient with a patient-level, restricted-visit or private-visit entry.
        /// Patients brought in only by a visit row start with IsRestrictedPatient false.
        /// </summary>
        private Dictionary<Guid, RestrictedPatient> _restrictedPatientDictionary = new Dictionary<Guid, RestrictedPatient>();

        /// <summary>
        /// Filled only from the first result table. A patient present just because of a restricted
        /// or private visit is in the dictionary but not in this list.
        /// </summary>
        private List<Guid> _restrictedPatientUids = new List<Guid>();
        /// <summary>
        /// Union of restricted visit uids across all patients, kept alongside each patient's own
        /// list.
        /// </summary>
        private List<Guid> _restrictedVisitUids = new List<Guid>();

        private List<Guid> _privateVisitUids = new List<Guid>();

        /// <summary>
        /// Set from the arguments of the last LoadRestrictions call that had patients; null when
        /// the caller passed none.
        /// </summary>
        protected Guid[] brokenGlassPatientUids;
        protected Guid[] brokenGlassVisitUids;


        #endregion

        #region Constructors

        public RestrictedPatientList()
        {
        }

        #endregion

        #region Properties

        public Dictionary<Guid, RestrictedPatient> RestrictedPatientDictionary
        {
            get { return _restrictedPatientDictionary; }
        }

        /// <summary>
        /// Returns null when the patient has no entry, meaning neither the patient nor any of its
        /// visits came back as restricted or private.
        /// </summary>
        public RestrictedPatient GetRestrictedPatient(Guid patientUid)
        {
            RestrictedPatient result = null;

            _restrictedPatientDictionary.TryGetValue( patientUid, out result );

            return result;
        }


        public List<Guid> RestrictedPatientUids
        {
            get { return _restrictedPatientUids; }
        }


        public List<Guid> RestrictedVisitUids
        {
            get { return _restrictedVisitUids; }
        }


        public List<Guid> PrivateVisitUids
        {
            get { return _privateVisitUids; }
        }

        #endregion

        #region Methods

        public void LoadRestrictions(ObjectContext objectContext, Guid userUid, Guid[] patientUids, bool includeObservationsOnly, bool includeAllItems, Guid[] brokenGlassPatientUids = null,
                                     Guid[] brokenGlassVisitUids = null)
        {
            // With no patients nothing is loaded, and the broken-glass arrays from any earlier
            // call stay as they were.
            if (patientUids == null || patientUids.Length == 0)
                return;

            this.brokenGlassPatientUids = brokenGlassPatientUids;
            this.brokenGlassVisitUids = brokenGlassVisitUids;

            // The patient uids reach the procedure as one comma-separated string. For example,
            // three uids become "u1,u2,u3" in Guid's default text format, with no trailing comma.
            var sbSelectedPatientUids = new System.Text.StringBuilder();

            foreach (var patientUid in patientUids)
            {
                if (sbSelectedPatientUids.Length > 0)
                    sbSelectedPatientUids.Append( "," );

                sbSelectedPatientUids.Append( patientUid );
            }

            using (var ds = objectContext.DbDataStore.FetchDataSet( "GetRestrictedPatientAndVisitUids", "@in_UserUid",
                                                                    userUid.ToString(),
                                                                    "@in_SelectedPatientUids",
                                                                    sbSelectedPatientUids.ToString()))
            {
                // With no tables there is nothing to add, and this early return also skips the
                // item loading further down.
                if (ds.Tables.Count == 0)
                    return;

                foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                {
                    Guid restrictedPatientUid = (Guid)row.ItemArray[0];

                    // A patient the user has already broken glass for is left out entirely, so
                    // later lookups treat that patient as unrestricted.
                    if (brokenGlassPatientUids == null || !Array.Exists( brokenGlassPatientUids, uid => uid == restrictedPatientUid))
                    {
                        var pat = new RestrictedPatient( restrictedPatientUid )
                        {
                            IsRestrictedPatient = true
                        };

                        // Dictionary.Add throws on a duplicate key, so this table must list each
                        // patient uid only once.
                        _restrictedPatientDictionary.Add( restrictedPatientUid, pat );
                        RestrictedPatientUids.Add( restrictedPatientUid );
                    }
                }


                // Next and optional result set is for restricted visits
                if (ds.Tables.Count > 1 && ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in ds.Tables[1].Rows)
                    {
                        Guid restrictedVisitUid = (Guid)row.ItemArray[0];
                        Guid visitPatientUid = (Guid)row.ItemArray[1];

                        // A visit row is dropped if either its patient or the visit itself appears
                        // in a broken-glass array.
                        if ((brokenGlassPatientUids == null || !Array.Exists(brokenGlassPatientUids, uid => uid == visitPatientUid)) &&
                            (brokenGlassVisitUids == null || !Array.Exists(brokenGlassVisitUids, uid => uid == restrictedVisitUid)))
                        {
                            RestrictedPatient pat = null;

                            if (RestrictedPatientDictionary.TryGetValue( visitPatientUid, out pat ))
                            {
                                // That patient has already been created, so just add to the Visits...
                                pat.RestrictedVisitUids.Add( restrictedVisitUid );
                                RestrictedVisitUids.Add( restrictedVisitUid );
                            }
                            else
                            {
                                // The RestrictedPatientUid is not in the dictionary, so create a new Patient
                                pat = new RestrictedPatient( visitPatientUid );
                                pat.IsRestrictedPatient = false; // This is masked and not restricted, only the child visit is restricted
                                pat.RestrictedVisitUids.Add( restrictedVisitUid );

                                _restrictedPatientDictionary.Add( visitPatientUid, pat );
                                RestrictedVisitUids.Add( restrictedVisitUid );
                            }
                        }
                    }
                }


                // Next and optional result set is for private visits
                if (ds.Tables.Count > 2 && ds.Tables[2] != null && ds.Tables[2].Rows.Count > 0)
                {
                    // Private-visit rows are not checked against the broken-glass arrays; every
                    // row is recorded.
                    foreach (System.Data.DataRow row in ds.Tables[2].Rows)
                    {
                        Guid vistUid = (Guid)row.ItemArray[0];
                        Guid visitPatientUid = (Guid)row.ItemArray[1];

                        RestrictedPatient pat = null;

                        if (_restrictedPatientDictionary.TryGetValue( visitPatientUid, out pat ))
                        {
                            // That patient has already been created, so just add to the Visits...
                            pat.PrivateVisitUids.Add( vistUid );
                            PrivateVisitUids.Add( vistUid );
                        }
                        else
                        {
                            // The RestrictedPatientUid is not in the dictionary, so create a new Patient
                            pat = new RestrictedPatient( visitPatientUid );
                            pat.IsRestrictedPatient = false; // This is masked and not restricted, only the child visit is private
                            pat.PrivateVisitUids.Add( vistUid );

                            _restrictedPatientDictionary.Add( visitPatientUid, pat );
                            PrivateVisitUids.Add( vistUid );
                        }
                    }
                }
            }
            
                // Runs after the dataset is disposed, and only when the first call returned at
                // least one table. includeAllItems takes precedence over includeObservationsOnly;
                // with both false, only patient and visit restrictions are loaded.
                if (includeAllItems)
                {
                    LoadAllItems( objectContext, userUid );
                }
                else
                {
                    if (includeObservationsOnly)
                    {
                        LoadObservationRestrictions( objectContext, userUid );
                    }
                }
        }

        /// <summary>
        /// Makes one GetRestrictedObservationOrderUids call per dictionary patient, passing that
        /// patient's restricted visit uids as a single string. A patient with no restricted visits
        /// still gets a call, with an empty string.
        /// </summary>
        protected void LoadObservationRestrictions(ObjectContext objectContext, Guid userUid)
        {
            foreach (var restrictedPatient in _restrictedPatientDictionary.Values)
            {
                var sbRestrictedVisitUids = new System.Text.StringBuilder();

                foreach (var visitUid in restrictedPatient.RestrictedVisitUids)
                {
                    sbRestrictedVisitUids.Append(visitUid);
                }

                using (var ds = objectContext.DbDataStore.FetchDataSet("GetRestrictedObservationOrderUids", "@in_UserUid",
                                                                        userUid.ToString(),
                                                                        "@in_RestrictedVisitUids",
                                                                        sbRestrictedVisitUids.ToString()))
                {
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                        {
                            Guid observationOrderUid = (Guid)row.ItemArray[0];

                            // The Contains check keeps the list free of duplicates when a uid
                            // repeats across rows or across repeated loads.
                            if (!restrictedPatient.RestrictedObservationOrderUids.Contains(observationOrderUid))
                            {
                                restrictedPatient.RestrictedObservationOrderUids.Add(observationOrderUid);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes one GetRestrictedUidsForPatient call per dictionary patient, sending the user, the
        /// patient and its restricted and private visit uids. It reads up to nine tables in a fixed
        /// order: a restriction check, history, visit medications, observation orders, RPN results,
        /// list procedures, diagnoses, DX history, and private visit medications. Each result is
        /// appended to the patient's live lists.
        /// </summary>
        protected void LoadAllItems(ObjectContext objectContext, Guid userUid)
        {
            foreach (RestrictedPatient restrictedPatient in _restrictedPatientDictionary.Values)
            {
                var sbRestrictedVisitUids = new System.Text.StringBuilder();

                foreach (Guid visitUid in restrictedPatient.RestrictedVisitUids)
                {
                    sbRestrictedVisitUids.Append( visitUid );
                }

                var sbPrivateVisitUids = new System.Text.StringBuilder();

                foreach (Guid privateVisitUid in restrictedPatient.PrivateVisitUids)
                {
                    sbPrivateVisitUids.Append( privateVisitUid );
                }

                using (var ds = objectContext.DbDataStore.FetchDataSet( "GetRestrictedUidsForPatient", "@userUid",
                                                                        userUid.ToString(),
                                                                        "@patientUid",
                                                                        restrictedPatient.PatientUid.ToString(),
                                                                        "@restrictedVisitUids",
                                                                        sbRestrictedVisitUids.ToString(),
                                                                        "@privateVisitUids",
                                                                        sbPrivateVisitUids.ToString() ))
                {
                    // An empty reply skips this patient only; later patients still get their item
                    // lists.
                    if (ds == null || ds.Tables.Count == 0) 
                        continue;

                    // First must determine if this patient is is restricted due to some criteria (isRestricted bit column)
                    if (ds.Tables.Count > 1)
                    {
                        bool isRestricted = false; // Default the patient to NOT restricted

                        // Only the first row is examined, because both branches break. If its int
                        // column is 1, isRestricted becomes true and IsRestrictedPatient becomes
                        // false; any other value, such as 2, leaves the patient restricted. With
                        // no rows, isRestricted stays false, so the patient also ends up
                        // restricted.
                        foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                        {
                            var rows = (int)row.ItemArray[0];

                            if (rows == 1)
                            {
                                // Record returned, so no restrictions
                                isRestricted = true;
                                break;

                            }
                            else
                            {
                                // Otherwise there was more than 1 row which means this user does not have admin access and has to check for restrictions 
                                isRestricted = false;
                                break;
                            }
                        }

                        // Overwrites the flag set by LoadRestrictions, so a patient that arrived
                        // through a visit row can become restricted here, and a restricted one can
                        // be cleared.
                        restrictedPatient.IsRestrictedPatient = !isRestricted;
                    }

                    // Next and optional result set is for restricted history
                    if (ds.Tables.Count > 2)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[1].Rows)
                        {
                            Guid patientHistoryUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.RestrictedPatientHistoryUids.Contains(patientHistoryUid))
                            {
                                restrictedPatient.RestrictedPatientHistoryUids.Add( patientHistoryUid );
                            }
                        }
                    }

                    if (ds.Tables.Count > 3)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[2].Rows)
                        {
                            Guid relVisitMedicationUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.RestrictedRelVisitMedicationUids.Contains(relVisitMedicationUid))
                            {
                                restrictedPatient.RestrictedRelVisitMedicationUids.Add( relVisitMedicationUid );
                            }
                        }
                    }

                    // Observations restricted
                    if (ds.Tables.Count > 4)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[3].Rows)
                        {
                            Guid observationOrderUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.RestrictedObservationOrderUids.Contains(observationOrderUid))
                            {
                                restrictedPatient.RestrictedObservationOrderUids.Add(observationOrderUid);
                            }
                        }
                    }

                    if (ds.Tables.Count > 5)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[4].Rows)
                        {
                            Guid rpnResultUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.RestrictedRPNResultUids.Contains(rpnResultUid))
                            {
                                restrictedPatient.RestrictedRPNResultUids.Add( rpnResultUid );
                            }
                        }
                    }

                    if (ds.Tables.Count > 6)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[5].Rows)
                        {
                            Guid listProcedureUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.RestrictedListProcedureUids.Contains(listProcedureUid))
                            {
                                restrictedPatient.RestrictedListProcedureUids.Add( listProcedureUid );
                            }
                        }
                    }

                    if (ds.Tables.Count > 7)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[6].Rows)
                        {
                            // A database null becomes String.Empty. IsRestrictedDiagnosis treats
                            // that as a blank code, so an entry with an empty Code9 only matches
                            // queries whose code9 is also blank.
                            String xCode9 = String.Empty;
                            String xCode10 = String.Empty;

                            if (row.ItemArray[0] != System.DBNull.Value)
                            {
                                xCode9 = (String)row.ItemArray[0];
                            }

                            if (row.ItemArray[1] != System.DBNull.Value)
                            {
                                xCode10 = (String)row.ItemArray[1];
                            }

                            var restDiagnosis = new RestrictedPatient.RestrictedDiagnosis()
                            {
                                Code9 = xCode9,
                                Code10 = xCode10
                            };

                            if (!restrictedPatient.RestrictedDiagnosisList.Contains(restDiagnosis))
                            {
                                restrictedPatient.RestrictedDiagnosisList.Add( restDiagnosis );
                            }
                        }
                    }

                    if (ds.Tables.Count > 8)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[7].Rows)
                        {
                            // DX history uids go to their own list, separate from the diagnosis
                            // code pairs above.
                            Guid patientDxHistorytUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.RestrictedPatientDXHistoryUids.Contains(patientDxHistorytUid))
                            {
                                restrictedPatient.RestrictedPatientDXHistoryUids.Add( patientDxHistorytUid );
                            }
                        }
                    }

                    if (ds.Tables.Count > 9)
                    {
                        // Private visit medications are the only per-item private list filled
                        // here; private visits themselves come from LoadRestrictions.
                        foreach (System.Data.DataRow row in ds.Tables[8].Rows)
                        {
                            Guid relVisitMedicationUid = (Guid)row.ItemArray[0];

                            if (!restrictedPatient.PrivateRelVisitMedicationUids.Contains(relVisitMedicationUid))
                            {
                                restrictedPatient.PrivateRelVisitMedicationUids.Add( relVisitMedicationUid );
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
