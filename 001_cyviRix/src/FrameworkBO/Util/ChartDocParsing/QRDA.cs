using System.Diagnostics;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// Fixes the type to QRDA; the base reads it with the CCDA parser.
    /// </summary>
    public class QRDA : ChartDocument
    {
        public QRDA(ObjectContext oc, string docContents) : base(oc, docContents, XMLChartDocumentType.QRDA)
        {
            Trace.WriteLine("*** Creating QRDA object");
        }
    }
}
