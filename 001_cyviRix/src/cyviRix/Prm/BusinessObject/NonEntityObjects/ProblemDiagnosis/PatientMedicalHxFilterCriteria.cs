using System;
using System.Collections;
using System.Xml;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis
{
    /// <summary>
    /// The filter and sort choices of a problem/diagnosis history list, read from a saved ListFilter
    /// (its Criteria: Control elements with Name, Value and Guid attributes) or set to the defaults.
    /// Up to three sort levels; per level the field (a SortLevel SystemGuid), the direction, and for
    /// the status and duration levels the sort tag of each status or duration.
    /// </summary>
    public class PatientMedicalHxFilterCriteria
    {
        public const int SortLevels = 3;

        public Guid[] FieldSortLevelUid = new Guid[SortLevels];
        public bool[] AtoZ = { true, true, true };
        public bool[] NewestDateFirst = { true, true, true };
        public Hashtable[] ProblemStatus = { new Hashtable(), new Hashtable(), new Hashtable() };
        public Hashtable[] ProblemDuration = { new Hashtable(), new Hashtable(), new Hashtable() };
        public bool ShowOnlyActive;
        public bool DoNotShowDeleted;
        public bool SortProblemFirst;
        /// <summary>Whether the list is shown in its problem-list categories.</summary>
        public bool CheckCategorizedBox;
        public MedicalHistoryModeType MedicalHistoryMode = MedicalHistoryModeType.ReturnEverything;

        public PatientMedicalHxFilterCriteria() { }

        /// <summary>The criteria of the saved filter; the defaults when no filter has this uid.</summary>
        public PatientMedicalHxFilterCriteria(Guid filterUid, ObjectContext objectContext)
        {
            ListFilter filter = new ListFilterFactory(objectContext).FindFirst("FilterUid = {0}", filterUid);
            if (filter == null)
            {
                SetAsDefaultFilter();
                return;
            }
            Read(filter.Criteria);
        }

        /// <summary>Problems first, by status (active, inactive, resolved), then by name A to Z; deleted items hidden.</summary>
        public void SetAsDefaultFilter()
        {
            FieldSortLevelUid = new[] { SystemGuid.ProblemDiagnosisProblemStatusSortLevel, SystemGuid.ProblemDiagnosisNameSortLevel, Guid.Empty };
            AtoZ = new[] { true, true, true };
            NewestDateFirst = new[] { true, true, true };
            for (int level = 0; level < SortLevels; level++)
            {
                ProblemStatus[level] = DefaultStatusOrder();
                ProblemDuration[level] = DefaultDurationOrder();
            }
            ShowOnlyActive = false;
            DoNotShowDeleted = true;
            SortProblemFirst = true;
            CheckCategorizedBox = true;
            MedicalHistoryMode = MedicalHistoryModeType.ReturnEverything;
        }

        private static Hashtable DefaultStatusOrder()
        {
            return Order(SystemGuid.ProblemDiagnosisStatusActive, SystemGuid.ProblemDiagnosisStatusInactive, SystemGuid.ProblemDiagnosisStatusResolved,
                SystemGuid.ProblemDiagnosisStatusDuplicate, SystemGuid.ProblemDiagnosisStatusDeleted);
        }

        private static Hashtable DefaultDurationOrder()
        {
            return Order(SystemGuid.ProblemDiagnosisDurationSortChronic, SystemGuid.ProblemDiagnosisDurationSortAcute, SystemGuid.ProblemDiagnosisDurationSortUnknown);
        }

        /// <summary>Sort tags "00", "01", ... in the given order.</summary>
        private static Hashtable Order(params Guid[] keys)
        {
            var order = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                order[keys[i]] = i.ToString("00");
            }
            return order;
        }

        /// <summary>
        /// Controls: findTextSortLevel{n} (Guid), radioButtonAtoZ{n} / radioButtonNewestFirst{n} (Value),
        /// listProblemStatusOrder{n} / listProblemDurationOrder{n} (Item children with Guid, in sort order),
        /// checkBoxShowOnlyActive, checkBoxDoNotShowDeleted, checkBoxSortProblemFirst, checkBoxCategorized (Value) and
        /// findTextMedicalHistoryMode (Value: a MedicalHistoryModeType name).
        /// </summary>
        private void Read(string criteria)
        {
            SetAsDefaultFilter();
            var document = new XmlDocument();
            document.LoadXml("<root>" + criteria + "</root>");
            foreach (XmlElement control in document.SelectNodes("//root//Control"))
            {
                string name = control.GetAttribute("Name");
                string value = control.GetAttribute("Value");
                string guid = control.GetAttribute("Guid");
                int level = name.Length > 0 && char.IsDigit(name[name.Length - 1]) ? name[name.Length - 1] - '0' : -1;
                string stem = level >= 0 ? name.Substring(0, name.Length - 1) : name;
                if (level >= SortLevels)
                {
                    continue;
                }
                switch (stem)
                {
                    case "findTextSortLevel":
                        FieldSortLevelUid[level] = guid.Length > 0 ? new Guid(guid) : Guid.Empty;
                        break;
                    case "radioButtonAtoZ":
                        AtoZ[level] = value == "true";
                        break;
                    case "radioButtonNewestFirst":
                        NewestDateFirst[level] = value == "true";
                        break;
                    case "listProblemStatusOrder":
                        ProblemStatus[level] = ReadOrder(control);
                        break;
                    case "listProblemDurationOrder":
                        ProblemDuration[level] = ReadOrder(control);
                        break;
                    case "checkBoxShowOnlyActive":
                        ShowOnlyActive = value == "true";
                        break;
                    case "checkBoxDoNotShowDeleted":
                        DoNotShowDeleted = value == "true";
                        break;
                    case "checkBoxSortProblemFirst":
                        SortProblemFirst = value == "true";
                        break;
                    case "checkBoxCategorized":
                        CheckCategorizedBox = value == "true";
                        break;
                    case "findTextMedicalHistoryMode":
                        MedicalHistoryModeType mode;
                        if (Enum.TryParse(value, out mode))
                        {
                            MedicalHistoryMode = mode;
                        }
                        break;
                }
            }
        }

        private static Hashtable ReadOrder(XmlElement control)
        {
            var keys = new System.Collections.Generic.List<Guid>();
            foreach (XmlElement item in control.SelectNodes("Item"))
            {
                keys.Add(new Guid(item.GetAttribute("Guid")));
            }
            return Order(keys.ToArray());
        }
    }
}
