/*
 * Chart document fixed to the CCDA CCD type, so the base constructor skips type detection and
 * builds the CCDA parser.
 */
using System.Diagnostics;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class CCDA_CCD : ChartDocument
	{
		public CCDA_CCD(ObjectContext oc, string docContents) : base(oc, docContents, XMLChartDocumentType.CCDA_CCD)
        {
			Trace.WriteLine("*** Creating CCDA CCD object");
		}
	}
}
