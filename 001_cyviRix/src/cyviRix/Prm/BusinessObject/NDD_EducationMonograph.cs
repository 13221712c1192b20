using System.Linq;
using System.Text;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The patient education monograph of a drug: its text lines from the drug database, in order.</summary>
    public class NDD_EducationMonograph
    {
        public int LineNumber { get; set; }
        public string Text { get; set; }

        /// <summary>The monograph of the drug given by medication id, GCN sequence number or trade name id (the others 0), as one text.</summary>
        public static string GetEducationMonograph(ObjectContext objectContext, int medicationId, int gcnSeqNo, int tradeNameId)
        {
            var lines = DataAccessLayer.DrugScreening.Fetch<NDD_EducationMonograph>(objectContext, "NDD_EducationMonograph",
                "@MEDID", medicationId, "@GCNSeqNo", gcnSeqNo, "@TradeNameID", tradeNameId);
            var text = new StringBuilder();
            foreach (var line in lines.OrderBy(l => l.LineNumber))
            {
                text.AppendLine(line.Text);
            }
            return text.ToString();
        }
    }
}
