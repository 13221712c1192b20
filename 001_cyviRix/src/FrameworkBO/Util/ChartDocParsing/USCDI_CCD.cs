/*
 * Chart document fixed to the USCDI CCD type, so the base constructor skips type detection and
 * builds the USCDI parser.
 */
using System.Diagnostics;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class USCDI_CCD : ChartDocument
	{
		public USCDI_CCD(ObjectContext oc, string docContents) : base(oc, docContents, XMLChartDocumentType.USCDI_CCD)
        {
			Trace.WriteLine("*** Creating USCDI CCD object");
		}
	}
}
