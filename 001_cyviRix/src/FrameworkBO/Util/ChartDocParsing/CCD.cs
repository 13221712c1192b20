/*
 * Chart document fixed to the CCD type, so the base constructor skips type detection and builds
 * the C32 CCD parser.
 */
using System.Diagnostics;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class CCD : ChartDocument
	{
		public CCD(ObjectContext oc, string docContents) : base(oc, docContents, XMLChartDocumentType.CCD)
        {
			Trace.WriteLine("*** Creating C32 CCD object");
		}
	}
}
