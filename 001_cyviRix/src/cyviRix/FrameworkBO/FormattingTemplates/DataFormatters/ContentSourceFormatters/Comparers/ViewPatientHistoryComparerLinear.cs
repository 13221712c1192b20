/*
 * Sorts patient history rows for display, through both the non-generic and the generic IComparer
 * entry points; the non-generic one sends every pair of rows to the typed method. The typed method
 * applies a fixed cascade of tie-breakers. Null rows sort last. For the same question, the active
 * answer comes first. Rows with no inactive date come before inactive ones. Then comes question
 * display order or question name, then the later inactive date first, then the newer creation time
 * first, and finally display order. The optional context, set once in the constructor, is only
 * read for question lookups.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.Comparers
{
    /// <summary>
    /// Orders history answers for display; when readOnlyContext is null, questions are not
    /// looked up and the rows' own values are used.
    /// </summary>
    public class ViewPatientHistoryComparerLinear : System.Collections.IComparer, IComparer<ViewPatientHistory>
    {
        #region  Properties **************************************************

        /// <summary>
        /// May be null; every lookup below uses null-conditional calls, so a missing context falls
        /// back to values carried on the rows.
        /// </summary>
        protected ObjectContext readOnlyContext;

        #endregion ************************************************************

        public ViewPatientHistoryComparerLinear(ObjectContext readOnlyContext = null)
        {
            this.readOnlyContext = readOnlyContext;
        }

        public int Compare(object x, object y)
        {

            // If either argument is not a ViewPatientHistory, including null, the pair counts as
            // equal (0) instead of throwing.
            var vph1 = x as ViewPatientHistory;
            var vph2 = y as ViewPatientHistory;


            if (vph1 == null || vph2 == null)
            {
                return 0;
            }
            return Compare(vph1, vph2);
        }

        public int Compare(ViewPatientHistory x, ViewPatientHistory y)
        {
            // Nulls sort after real rows: Compare(null, row) is 1 and Compare(row, null) is -1.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            if (object.ReferenceEquals(x, y))
            {
                return 0;
            }

            // True unless both rows are in the HistoryGroupFamilyHistory group, so the
            // active-first rule below is skipped only when both belong to that group.
            bool bothNotSocialHistory = x.HistoryGroupUid != SystemGuid.HistoryGroupFamilyHistory || y.HistoryGroupUid != SystemGuid.HistoryGroupFamilyHistory;

            // For two still-open answers to the same question, IsActive 1 sorts before 0; any
            // other pair of IsActive values falls through to the later rules.
            if (bothNotSocialHistory && x.QuestionUid == y.QuestionUid && x.InactiveDate == null && y.InactiveDate == null)
            {
                switch (x.IsActive)
                {
                    case 0:
                        if (y.IsActive == 1)
                        {
                            return 1;
                        }
                        break;
                    case 1:
                        if (y.IsActive == 0)
                        {
                            return -1;
                        }
                        break;
                }
            }
            // A row with no inactive date sorts before one that has an inactive date, whatever
            // their questions.
            if (x.InactiveDate == null && y.InactiveDate != null)
            {
                return -1;
            }
            if (x.InactiveDate != null && y.InactiveDate == null)
            {
                return 1;
            }

            // With no context both lookups give null, so the display order comes from the row's
            // QuestionDisplayOrderNull, and the name branch below is taken.
            var xq = readOnlyContext?.GetObjectFromTable<ListQuestion>(x.QuestionUid);
            var yq = readOnlyContext?.GetObjectFromTable<ListQuestion>(y.QuestionUid);
            var xdo = xq?.EffectiveDisplayOrder ?? x.QuestionDisplayOrderNull;
            var ydo = yq?.EffectiveDisplayOrder ?? y.QuestionDisplayOrderNull;

            int result;
            // When neither question was found, questions are ordered by ordinal name. Otherwise,
            // different questions that both have a display order go in ascending order (for
            // example 3 before 7). Failing that, they fall back to ordinal name.
            if (xq == null && yq == null)
            {
                result = string.CompareOrdinal(x.QuestionName, y.QuestionName);
                if (result != 0)
                {
                    return result;
                }
            }
            else if (x.QuestionUid != y.QuestionUid && xdo != null && ydo != null)
            {
                if (xdo < ydo)
                {
                    return -1;
                }
                if (xdo > ydo)
                {
                    return 1;
                }
            }
            else
            {
                result = string.CompareOrdinal(x.QuestionName, y.QuestionName);
                if (result != 0)
                {
                    return result;
                }
            }

            // Between two inactive rows, the later inactive date comes first: the result is
            // negated, so the row inactivated on the 10th precedes the one inactivated on the 2nd.
            if (x.InactiveDate != null && y.InactiveDate != null)
            {
                result = DateTime.Compare((DateTime)x.InactiveDate, (DateTime)y.InactiveDate);
                if (result != 0)
                {
                    return result * -1;
                }
            }
            result = string.CompareOrdinal(x.QuestionName, y.QuestionName);
            if (result != 0)
            {
                return result;
            }
            // Newer creation time sorts first, but only when at least one row has no inactive
            // date; two inactive rows with equal dates skip this and go on to display order.
            result = DateTime.Compare(x.OriginCreateTime, y.OriginCreateTime);
            if (result != 0)
            {
                if (x.InactiveDate == null || y.InactiveDate == null)
                {
                    return result * -1;
                }
            }
            // If either display order is null, both lifted comparisons are false and the pair ends
            // as equal.
            if (xdo > ydo)
            {
                return 1;
            }
            if (xdo < ydo)
            {
                return -1;
            }

            return 0;
        }
    }
}
