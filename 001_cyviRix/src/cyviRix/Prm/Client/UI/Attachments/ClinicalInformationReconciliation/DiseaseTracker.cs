/*
 * Finds and creates ListDisease records while reconciling data for one patient, and remembers the
 * uid of each disease it creates. DeleteUnusedDiseases later revisits only those uids and deletes
 * the ones that have no undeleted diagnosis history for this patient, then forgets them. For that
 * reason, Create calls for a batch must come before DeleteUnusedDiseases, and the same tracker
 * must be used for both.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation
{
    public class DiseaseTracker
    {
        public class DiseaseCreationParameters
        {
            public string Name { get; private set; }
            public string Note { get; private set; }

            public void CreateName(string name)
            {
                // Names over 97 characters are cut to 97 plus "...", 100 characters in all, and
                // the full name moves into Note with a trailing space. Example: a 120-character
                // name gives a 100-character Name and a 121-character Note. A null name throws
                // NullReferenceException.
                if (name.Length > 97)
                {
                    Name = name.Substring(0, 97) + "...";
                    // This replaces any earlier Note, so CreateName has to be called before
                    // CreateNote.
                    Note = name + " ";
                }
                else
                {
                    Name = name;
                }
            }

            public void CreateNote(string note)
            {
                // Appends to any note CreateName started. If Note is still null, the concatenation
                // yields just the new text.
                Note += note;
            }
        }

        private readonly Guid patientUid;
        /// <summary>
        /// Holds only uids of diseases created through Create; diseases found with Find are never
        /// tracked.
        /// </summary>
        private readonly HashSet<Guid> trackedDiseases = new HashSet<Guid>();
            
        public DiseaseTracker(Guid patientUid)
        {
            this.patientUid = patientUid;
        }

        public ListDisease Find(ObjectContext objectContext, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            //use name instead merge code since status code and coding system can update
            return new ListDiseaseFactory(objectContext).FindFirst("Name={0}", name);
        }

        public ListDisease Find(ObjectContext objectContext, Guid diseaseUid)
        {
            // An empty uid returns null without querying.
            if (diseaseUid == Guid.Empty)
            {
                return null;
            }
            return new ListDiseaseFactory(objectContext).FindObject(diseaseUid);
        }

        public  ListDisease Create(ObjectContext objectContext, DiseaseCreationParameters dcp)
        {
            var df = new ListDiseaseFactory(objectContext);
            var disease = df.CreateObject();
            disease.Name = dcp.Name;
            disease.Notes = dcp.Note;

            // Tracking lets DeleteUnusedDiseases remove this disease if no diagnosis ends up
            // referring to it.
            TrackNewQuestion(disease);

            return disease;
        }

        public void DeleteUnusedDiseases(ObjectContext objectContext)
        {
            foreach (var diseaseUid in trackedDiseases)
            {
                // Diseases that cannot be found, no longer report IsCreated or are already deleted
                // are left untouched.
                var disease = Find(objectContext, diseaseUid);
                //not a new unmodified object and do not currently used
                if (disease != null && disease.IsCreated && !disease.IsDeleted && !IsDiseaseUsed(objectContext, diseaseUid))
                {
                    disease.Delete();
                }
            }
            // Clearing means a second call deletes nothing until Create runs again.
            trackedDiseases.Clear();
        }

        private bool IsDiseaseUsed(ObjectContext objectContext, Guid diseaseUid)
        {
            // Every matching diagnosis is checked; the disease counts as used if any of them is
            // not deleted.
            var diags = new PatientProblemDiagnosisHistoryFactory(objectContext).Find("DiseaseUid={0} and PatientUid={1}", diseaseUid, patientUid);

            foreach (var diag in diags)
            {
                if (!diag.IsDeleted)
                {
                    return true;
                }
            }
            return false;
        }

        private void TrackNewQuestion(ListDisease disease)
        {
            trackedDiseases.Add(disease.DiseaseUid);
        }
    }
}
