using System;
using System.Collections;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.History;

/// <summary>
/// Orders patient history entries for display: active ahead of inactive, then by question display
/// order or name, diagnosis name, and newest creation first.
/// </summary>
public class HistoryComparerLinear : IComparer
{
    protected ObjectContext readOnlyContext;

    public HistoryComparerLinear(ObjectContext readOnlyContext)
    {
        this.readOnlyContext = readOnlyContext;
    }

    public int Compare(object x, object y)
    {
        // Both arguments must implement IPatientHistory; otherwise ph1 or ph2 is null and the
        // checks below throw.
        if (x == y)
        {
            return 0;
        }

        //see if we's comparing PatientHistories with details... custom compare takes precedence over normal patient history compare
        PatientHistoryDetail detail1 = null;
        PatientHistoryDetail detail2 = null;

        PatientProblemDiagnosisHistory diag1 = x as PatientProblemDiagnosisHistory;
        PatientProblemDiagnosisHistory diag2 = y as PatientProblemDiagnosisHistory;

        IPatientHistory ph1 = x as IPatientHistory;
        IPatientHistory ph2 = y as IPatientHistory;


        // Only the first detail of a history entry is used for ordering.
        if (x is PatientHistory && ((PatientHistory)x).PatientHistoryDetailPatientHistory.Count > 0)
        {
            detail1 = ((PatientHistory)x).PatientHistoryDetailPatientHistory[0];
        }

        if (y is PatientHistory && ((PatientHistory)y).PatientHistoryDetailPatientHistory.Count > 0)
        {
            detail2 = ((PatientHistory)y).PatientHistoryDetailPatientHistory[0];
        }

        //if this is a family history, skip the normal patient history logic to ensure family history items with the same question type stay grouped together
        if (ph1.HistoryGroupUid != SystemGuid.HistoryGroupFamilyHistory ||
            ph2.HistoryGroupUid != SystemGuid.HistoryGroupFamilyHistory)
        {
            // puts active items ahead of inactive items
            if (ph1.QuestionUid == ph2.QuestionUid && !ph1.InactiveDate.HasValue && !ph2.InactiveDate.HasValue)
            {
                if (ph1.IsActive && (!ph2.IsActive))
                {
                    return -1;
                }

                if (!ph1.IsActive && ph2.IsActive)
                {
                    return 1;
                }
            }
        }

        int? dispOrder1 = null;
        int? dispOrder2 = null;

        if (detail1 != null)
        {
            ListQuestion questionLookup1 = null;
            if (detail1.QuestionUid != Guid.Empty)
            {
                if (readOnlyContext != null)
                {
                    // With a read-only context the question is read from it; without one the
                    // detail's own Question is used.
                    questionLookup1 =
                        readOnlyContext.GetObjectFromTable<ListQuestion>(detail1.QuestionUid,
                            ObjectContext.LoadRules.Reference);
                }
                else
                {
                    questionLookup1 = detail1.Question;
                }
            }

            if (questionLookup1 != null)
            {
                dispOrder1 = questionLookup1.EffectiveDisplayOrder;
            }
            else if (detail1.QuestionDisplayOrderNull.HasValue)
            {
                dispOrder1 = detail1.QuestionDisplayOrder;
            }
        }

        if (detail2 != null)
        {
            ListQuestion questionLookup2 = null;
            
            if (detail2.QuestionUid != Guid.Empty)
            {
                if (readOnlyContext != null)
                {
                    questionLookup2 =
                        readOnlyContext.GetObjectFromTable<ListQuestion>(detail2.QuestionUid,
                            ObjectContext.LoadRules.Reference);
                }
                else
                {
                    questionLookup2 = detail2.Question;
                }
            }

            if (questionLookup2 != null)
            {
                dispOrder2 = questionLookup2.EffectiveDisplayOrder;
            }
            else if (detail2.QuestionDisplayOrderNull.HasValue)
            {
                dispOrder2 = detail2.QuestionDisplayOrder;
            }
        }


        //if both entries have details, compare them on their questions
        if (detail1 != null && detail2 != null)
        {
            if (detail1.QuestionUid == Guid.Empty && detail2.QuestionUid == Guid.Empty)
            {
                int mytest = string.Compare(detail1.QuestionName, detail2.QuestionName);
                if (mytest != 0)
                {
                    return mytest;
                }
            }
            else if (detail1.QuestionUid != detail2.QuestionUid && dispOrder1 != null && dispOrder2 != null)
            {
                if (dispOrder1 < dispOrder2)
                {
                    return -1;
                }

                if (dispOrder1 > dispOrder2)
                {
                    return 1;
                }
            }
            else
            {
                // default back to the original
                int test = string.Compare(detail1.QuestionName, detail2.QuestionName);
                if (test != 0)
                {
                    return test;
                }
            }
        }

        //let's use Inactive status to sort inactive entries after active ones
        //if entry 1 is not inactive, but entry 2 is, put the active entry first
        if (!ph1.InactiveDate.HasValue && ph2.InactiveDate.HasValue)
        {
            return -1;
        }

        //if entry 1 is inactive, but entry 2 is not, put the active entry first
        if (ph1.InactiveDate.HasValue && ph2.InactiveDate.HasValue == false)
        {
            return 1;
        }


        // Both entries are now inactive or both active; the negation puts the later inactive date
        // first.
        int compareDateResult = CompareDates(ph1, ph2, "InactiveDate", false);
        if (compareDateResult != 0)
        {
            return -compareDateResult;
        }

        //if detail1 is not null and detail2 is null and diag2 is not null
        if (detail1 != null && detail2 == null && diag2 != null)
        {
            return 1;
        }

        //if detail1 is null and detail2 is not null and diag1 is not null
        if (detail1 == null && detail2 != null && diag1 != null)
        {
            return -1;
        }

        if (diag1 != null && diag2 != null)
        {
            //if these two are different diagnoses, compare on their names
            if (diag1 is IDiagnosis && diag2 is IDiagnosis && !diag1.EqualsDiagnosis(diag2))
            {
                int compareTest = string.Compare(diag1.Name, diag2.Name);
                if (compareTest != 0)
                {
                    return compareTest;
                }
            }
        }


        //compare on question names
        var name1 = string.Empty;
        var name2 = string.Empty;
        if (detail1 != null)
        {
            name1 = detail1.QuestionName;
        }

        if (detail2 != null)
        {
            name2 = detail2.QuestionName;
        }


        //last resort on sorting by name
        int val = string.Compare(name1, name2);
        if (val != 0)
        {
            return val;
        }

        // Newer entries come first when everything above is equal.
        val = DateTime.Compare(ph1.OriginCreateTime, ph2.OriginCreateTime);
        if (val != 0)
        {
            return -val;
        }

        val = DateTime.Compare(ph1.LastModifiedDate, ph2.LastModifiedDate);

        // For two inactive entries, the most recently modified comes first and DisplayOrder breaks
        // ties. Otherwise the older modification date comes first.
        if (ph1.InactiveDate.HasValue && ph2.InactiveDate.HasValue)
        {
            if (val != 0)
            {
                return -val;
            }

            if (ph1.DisplayOrder > ph2.DisplayOrder)
            {
                return 1;
            }

            if (ph1.DisplayOrder < ph2.DisplayOrder)
            {
                return -1;
            }

            return 0;
        }

        return val;
    }

    /// <summary>
    /// Null dates sort last unless nullAtBeginning is true. A NeoDate value is compared as a
    /// NeoDate; anything else must be a DateTime or the cast throws.
    /// </summary>
    protected int CompareDates(IEntityObject x, IEntityObject y, string column, bool nullAtBeginning)
    {
        if (x.IsDBNullValue(column) && y.IsDBNullValue(column))
        {
            return 0;
        }

        if (x.IsDBNullValue(column) && !y.IsDBNullValue(column))
        {
            if (!nullAtBeginning)
            {
                return 1;
            }

            return -1;
        }

        if (!x.IsDBNullValue(column) && y.IsDBNullValue(column))
        {
            if (!nullAtBeginning)
            {
                return -1;
            }

            return 1;
        }

        // get as their own property type for comparison
        object xDateProd = x.GetProperty(column);
        object yDateProd = y.GetProperty(column);
        if (xDateProd is NeoDate nd1 && yDateProd is NeoDate nd2)
        {
            return NeoDate.Compare(nd1, nd2);
        }

        return DateTime.Compare((DateTime)x.GetProperty(column), (DateTime)y.GetProperty(column));
    }
}
