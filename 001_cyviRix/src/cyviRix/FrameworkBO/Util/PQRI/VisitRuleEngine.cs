using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using Neo.Framework;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.Util.PQRI
{
    /// <summary>
    /// A single rule. The codes are matched against the source picked by DataType, and Operative
    /// sets how the outcome combines with the rules after it.
    /// </summary>
    public class VisitRuleEngineItem
  {
        public VisitRuleEngineItem()
        {
        }

        public VisitRuleEngineItem(VisitRuleEngineOperative operative, VisitRuleEngineDataType dataType, string codes, int order)
        {
            Operative = operative;
            DataType = dataType;
            Codes = codes;
            Order = order;
        }

        public int Order;
        public VisitRuleEngineOperative Operative = VisitRuleEngineOperative.Or;
        public VisitRuleEngineDataType DataType = VisitRuleEngineDataType.ICD9Code;
        public string Codes = ""; 
  };

    /// <summary>
    /// An ordered list of rules. Order is 1-based and follows list position after every Add and
    /// Remove.
    /// </summary>
    public class VisitRuleEngineItemList : IEnumerable
    {
        private class RuleEngineItemListEnumerator : IEnumerator, IDisposable
        {

            private ArrayList list;
            private int position = -1;
            private bool isDisposed;

            public RuleEngineItemListEnumerator(ArrayList list)
            {
                this.list = list;
            }

            /// <summary>
            /// Dipose of unused resources
            /// </summary>
            /// <param name="disposing"></param>
            protected void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // re-set isDisposed to true
                    isDisposed = true;
                }
            }

            /// <summary>
            /// Dipose of unused resources
            /// </summary>
            public void Dispose()
            {
                if (!isDisposed)
                {
                    Dispose(true);
                }
            }

            public bool IsDisposed
            {
                get { return isDisposed; }
            }

            #region IEnumerator Members

            public bool MoveNext()
            {
                position++;
                return (position < list.Count);
            }

            public void Reset()
            {
                position = -1;
            }

            object IEnumerator.Current
            {
                // Yields null for any entry that is not a VisitRuleEngineItem.
                get { return list[position] as VisitRuleEngineItem; }
            }

            #endregion
        }

        /// <summary>
        /// Sorts rules by their Order number, ascending unless descending is set.
        /// </summary>
        private class VisitRuleEngineItemComparer : IComparer
        {
            private bool descending;

            public VisitRuleEngineItemComparer(bool descending)
            {
                this.descending = descending;
            }

            int IComparer.Compare(object x, object y)
            {
                VisitRuleEngineItem item1 = x as VisitRuleEngineItem;
                VisitRuleEngineItem item2 = y as VisitRuleEngineItem;

                if (descending)
                    return new CaseInsensitiveComparer().Compare(item2.Order, item1.Order);
                return new CaseInsensitiveComparer().Compare(item1.Order, item2.Order);
            }
        }

        private ArrayList list = new ArrayList();

        public VisitRuleEngineItemList()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new RuleEngineItemListEnumerator(list);
        }

        private void ReorderList()
        {
            for (int i = 0; i < Count; i++)
            {
                VisitRuleEngineItem item = (VisitRuleEngineItem)list[i];
                item.Order = (i + 1);
            }
        }

        public void Add(VisitRuleEngineItem item)
        {
            list.Add(item);
            // Order is set after the add, so the first item gets 1 and the nth gets n.
            item.Order = Count;
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Only the first item with the given order is removed, and then every item is renumbered
        /// 1..n. No match still renumbers.
        /// </summary>
        public void RemoveByOrder(int order)
        {
            for (int i = 0; i < Count; i++)
            {
                VisitRuleEngineItem item = (VisitRuleEngineItem)list[i];
                if (item.Order == order)
                {
                    list.RemoveAt(i);
                    break;
                }
            }
            ReorderList();
        }

        public void Remove(VisitRuleEngineItem item)
        {
            list.Remove(item);
            ReorderList();
        }

        /// <summary>
        /// Returns null instead of throwing when the index is out of range.
        /// </summary>
        public VisitRuleEngineItem GetItem(int Index)
        {
            if (Index >= 0 && Index < Count)
                return (VisitRuleEngineItem)list[Index];
            return null;
        }

        public VisitRuleEngineItem this[int index]
        {
            get
            {
                return this.GetItem(index);
            }
            // A write to an index outside 0..Count-1 is ignored.
            set
            {
                if (index >= 0 && index < Count)
                    list[index] = value;
            }
        }

        public void Sort()
        {
            Sort(new VisitRuleEngineItemComparer(false));
        }

        public void Sort(IComparer comparer)
        {
            list.Sort(comparer);
        }

    }

    /// <summary>
    /// A class used to determine if a patient visit qualifies for a particular PQRI measure.
    /// </summary>
    public class VisitRuleEngine
    {
        private Visit _visit; //A visit object that is being analyzed
        private VisitRuleEngineItemList _ruleList; //The PQRI measure rules that are being processed for the visit
        /// <summary>
        /// One parser is shared by all the checks. Each check replaces its Codes before matching.
        /// </summary>
        private cyviRix.Framework.Util.CodeParser codeParser; //The code parser used to extract PQRI rules  
        private string _additionalCPTCodes = string.Empty;
        private string _additionalICD9Codes = string.Empty;
        private bool _useAdditionalCodes = true;
        private Guid _qualifyingVisitDiagnosisUid = Guid.Empty;

        public VisitRuleEngine()
            : this(null)
        {
        }

        public VisitRuleEngine(VisitRuleEngineItemList ruleList)
            : this(ruleList, null)
        {
        }

        public VisitRuleEngine(VisitRuleEngineItemList ruleList, Visit visit)
        {
            _ruleList = ruleList;
            _visit = visit;
            codeParser = new CodeParser();
        }

        /// <summary>
        /// Returns true if an ICD9 code of the visit diagnoses or of the additional codes matches the input codes.
        /// </summary>
        /// <param name="codes">A string of ICD9 codes to match.</param>
        /// <returns>True if a matching code is found, false otherwise.</returns>
        protected bool IsVisitICD9CodePresent(string codes)
        {
            codeParser.Codes = codes;
            // Only a match on a visit diagnosis records the qualifying diagnosis. The uid is never
            // reset, so it keeps the last match from an earlier call.
            if ((_visit != null) && (_visit.VisitDiagnosisVisit != null))
            {
                foreach (VisitDiagnosis vd in (EntityObjectCollection<VisitDiagnosis>)_visit.VisitDiagnosisVisit)
                {
                    if (!string.IsNullOrEmpty(vd.Diagnosis.Code9) && codeParser.IsCodePresent(vd.Diagnosis.Code9))
                    {
                        _qualifyingVisitDiagnosisUid = vd.VisitDiagnosisUid;
                        return true;
                    }
                }
            }

            // The additional codes are ';'-separated, and each entry is tested against the rule
            // codes on its own.
            if (UseAdditionalCodes && !string.IsNullOrEmpty(_additionalICD9Codes))
            {
                string[] codeArray = _additionalICD9Codes.Split(';');
                foreach (string str in codeArray)
                {
                    if (codeParser.IsCodePresent(str))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if an active ICD9 code of the patient's problem history or of the additional codes matches the input codes.
        /// </summary>
        /// <param name="codes">A string of ICD9 codes to match.</param>
        /// <returns>True if a matching code is found, false otherwise.</returns>
        protected bool IsHistoryActiveICD9CodePresent(string codes)
        {
            codeParser.Codes = codes;
            if (_visit != null)
            {
                // The last second of the visit day, 23:59:59, so problems activated at any time
                // that day are included.
                DateTime visitEndDate = (_visit.VisitDate.DateTime.Date.AddDays(1)).AddSeconds(-1);
                IEntityObjectList<PatientProblemDiagnosisHistory> _patientProblemDiagnosisHistoryList = _visit.Patient.PatientProblemDiagnosisHistoryPatient.Find("(ActiveDate = {0} OR ActiveDate <= {1}) AND IsActive = {2}", null, visitEndDate, 1);
                foreach (PatientProblemDiagnosisHistory ppdh in _patientProblemDiagnosisHistoryList)
                {
                    // IsActive is checked here as well as in the query.
                    if (ppdh.IsActive && !string.IsNullOrEmpty(ppdh.Code9) && codeParser.IsCodePresent(ppdh.Code9))
                        return true;
                }
            }

            if (UseAdditionalCodes && !string.IsNullOrEmpty(_additionalICD9Codes))
            {
                string[] codeArray = _additionalICD9Codes.Split(';');
                foreach (string str in codeArray)
                {
                    if (codeParser.IsCodePresent(str))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if one or more ICD10 codes were found in the input string.
        /// </summary>
        /// <param name="codes">A string of ICD10 codes to analyze for codes.</param>
        /// <returns>True if ICD10 codes are found, false if no ICD10 codes are found.</returns>
        protected bool IsICD10CodePresent(string codes)
        {
            codeParser.Codes = codes;
            if ((_visit != null) && (_visit.VisitDiagnosisVisit != null))
            {
                foreach (VisitDiagnosis vd in (EntityObjectCollection<VisitDiagnosis>)_visit.VisitDiagnosisVisit)
                {
                    if (!string.IsNullOrEmpty(vd.Diagnosis.Code10) && codeParser.IsCodePresent(vd.Diagnosis.Code10))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if one or more CPT codes for a procedure (order) were found in the input string.
        /// </summary>
        /// <param name="codes">A string of CPT codes to analyze for codes.</param>
        /// <returns>True if CPT codes are found, false if no CPT codes are found.</returns>
        protected bool IsCPTCodeSOPresent(string codes)
        {
            codeParser.Codes = codes;
            if ((_visit != null) && (_visit.VisitProcedureVisit != null))
            {
                foreach (VisitProcedure vp in (EntityObjectCollection<VisitProcedure>)_visit.VisitProcedureVisit)
                {
                    // Only ordered procedures count here. Rows that are deleted, detached or
                    // already performed are skipped.
                    if (vp.RowState != DataRowState.Deleted && 
                        vp.RowState != DataRowState.Detached && 
                        !vp.IsPerformed && !string.IsNullOrEmpty(vp.Procedure.Code) &&
                        codeParser.IsCodePresent(vp.Procedure.Code))
                        return true;
                }
            }

            if (UseAdditionalCodes && !string.IsNullOrEmpty(_additionalCPTCodes))
            {
                string[] codeArray = _additionalCPTCodes.Split(';');
                foreach (string str in codeArray)
                {
                    if (codeParser.IsCodePresent(str))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if one or more CPT codes for a procedure (performed) were found in the input string.
        /// </summary>
        /// <param name="codes">A string of CPT codes to analyze for codes.</param>
        /// <returns>True if CPT codes are found, false if no CPT codes are found.</returns>
        protected bool IsCPTCodeSPPresent(string codes)
        {
            codeParser.Codes = codes;
            if ((_visit != null) && (_visit.VisitProcedureVisit != null))
            {
                foreach (VisitProcedure vp in (EntityObjectCollection<VisitProcedure>)_visit.VisitProcedureVisit)
                {
                    // Only performed procedures count here, so SO and SP never match the same
                    // visit procedure.
                    if (!vp.IsDeleted && vp.IsPerformed && !string.IsNullOrEmpty(vp.Procedure.Code) && codeParser.IsCodePresent(vp.Procedure.Code))
                        return true;
                }
            }

            if (UseAdditionalCodes && !string.IsNullOrEmpty(_additionalCPTCodes))
            {
                string[] codeArray = _additionalCPTCodes.Split(';');
                foreach (string str in codeArray)
                {
                    if (codeParser.IsCodePresent(str))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets/Sets the list of rules to be used by the engine.
        /// </summary>
        public VisitRuleEngineItemList RuleList
        {
            get { return _ruleList; }
            set { _ruleList = value; }
        }

        /// <summary>
        /// Gets/Sets the visit to be used by the engine.
        /// </summary>
        public Visit Visit
        {
            get { return _visit; }
            set { _visit = value; }
        }

        /// <summary>
        /// A string of CPT codes that should be checked as additional codes in addition to the visit procedures.
        /// </summary>
        public string AdditionalCPTCodes
        {
            get { return _additionalCPTCodes; }
            set
            {
                // Null is stored as an empty string, so the Split in the checks never sees null.
                if (string.IsNullOrEmpty(value))
                    _additionalCPTCodes = string.Empty;
                else
                    _additionalCPTCodes = value;
            }
        }

        /// <summary>
        /// A string of ICD9 codes that should be checked as additional codes in addition to the visit diagnosis.
        /// </summary>
        public string AdditionalICD9Codes
        {
            get { return _additionalICD9Codes; }
            set { _additionalICD9Codes = value; }
        }

        /// <summary>
        /// Gets/Sets whether the additional CPT or ICD9 codes from the test tool should be considered during processing.
        /// </summary>
        public bool UseAdditionalCodes
        {
            get { return _useAdditionalCodes; }
            set { _useAdditionalCodes = value; }
        }

        /// <summary>
        /// Indicated whether the diagnosis matching the PQRI meausres criteria. This will only be populated if
        /// the PQRI measures are separated by visit diagnosis.
        /// </summary>
        public Guid QualifyingVisitDiagnosisUid
        {
            get { return _qualifyingVisitDiagnosisUid; }
        }

        /// <summary>
        /// Runs the PQRI rule engine for the current visit and returns true or false depending on
        /// if the visit qualified for the PQRI rule sent to the engine in the constructor.
        /// </summary>
        /// <returns>Returns true if the visit qualifies for the PQRI measure, false otherwise.</returns>
        public bool PreformRule()
        {
            bool ok = false;
            VisitRuleEngineOperative oper = VisitRuleEngineOperative.Or;
            // Sorting reorders the caller's list in place. A null RuleList throws here.
            _ruleList.Sort();
            foreach (VisitRuleEngineItem item in _ruleList)
            {
                if (!ok)
                {
                    // While nothing has matched, a rule that follows a 0-valued or NotAnd
                    // operative is not tested. It only becomes the operative for the next rule.
                    if (((int)oper == 0) || (oper == VisitRuleEngineOperative.NotAnd))
                    {
                        oper = item.Operative;
                        continue;
                    }
                }

                switch (item.DataType)
                {
                    case VisitRuleEngineDataType.VisitICD9Code:
                        ok = IsVisitICD9CodePresent(item.Codes);
                        break;

                    case VisitRuleEngineDataType.VisitICD10Code:
                        ok = IsICD10CodePresent(item.Codes);
                        break;

                    // A general ICD9 rule matches on a visit diagnosis first, and only then on
                    // active problem history.
                    case VisitRuleEngineDataType.ICD9Code:
                        ok = IsVisitICD9CodePresent(item.Codes);
                        if (!ok)
                            ok = IsHistoryActiveICD9CodePresent(item.Codes);
                        break;
                    
                    case VisitRuleEngineDataType.VisitCPTCodeSO:
                        ok = IsCPTCodeSOPresent(item.Codes);
                        break;

                    case VisitRuleEngineDataType.VisitCPTCodeSP:
                        ok = IsCPTCodeSPPresent(item.Codes);
                        break;

                    case VisitRuleEngineDataType.BothVisitCPTCode:
                        ok = IsCPTCodeSOPresent(item.Codes);
                        if (!ok)
                            ok = IsCPTCodeSPPresent(item.Codes);
                        break;

                    // Unknown data types count as no match, which NotAnd and NotOr then turn to
                    // true.
                    default:
                        ok = false;
                        break;
                }

                if ((item.Operative == VisitRuleEngineOperative.NotAnd) || (item.Operative == VisitRuleEngineOperative.NotOr))
                    ok = !ok;

                if (ok)
                {
                    if (item.Operative == VisitRuleEngineOperative.Or)
                        break;
                    if (item.Operative == VisitRuleEngineOperative.NotOr)
                        break;
                }

                oper = item.Operative;
            }
            return ok;
        }
    }
}
