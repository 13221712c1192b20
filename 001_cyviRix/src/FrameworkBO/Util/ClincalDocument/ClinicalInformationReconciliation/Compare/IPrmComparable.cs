using System;

namespace FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.Compare
{
    /// <summary>
    /// An entry of a reconciliation list (from the chart or from an imported document) that can be sorted by
    /// name or by date and shown as text; MyUid identifies it in the list.
    /// </summary>
    public interface IPrmComparable
    {
        Guid MyUid { get; set; }
        string GetAsTextString();
        int CompareByName(IPrmComparable rightSide);
        int CompareByDate(IPrmComparable rightSide);
    }
}
