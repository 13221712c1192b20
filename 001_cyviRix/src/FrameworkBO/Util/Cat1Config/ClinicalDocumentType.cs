using FrameworkBO.Util.ChartDocParsing;
using cyviRix.Framework.ClinicalDocument;
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Util.Cat1Config
{
    public static class ClinicalDocumentType
    {
        public static Guid ToDocumentTypeId(XMLChartDocumentType docType)
        {
            // Plain CCD shares the C32 GUID. Any kind without a case, such as UNKNOWN or SCAN,
            // also falls back to the C32 GUID.
            switch (docType)
            {
                case XMLChartDocumentType.CCD:
                case XMLChartDocumentType.C32_CCD:
                    return C32_CCD_DOCUMENTTYPEUID;
                case XMLChartDocumentType.CCDA_CCD:
                    return CCDA_CCD_DOCUMENTTYPEUID;
                case XMLChartDocumentType.QRDA:
                    return QRDA_DOCUMENTTYPEUID;
                case XMLChartDocumentType.CCR:
                    return CCR_DOCUMENTTYPEUID;
                case XMLChartDocumentType.CAREPLAN:
                    return CAREPLAN_DOCUMENTTYPEUID;
                case XMLChartDocumentType.USCDI_CCD:
                    return USCDI_CCD_DOCUMENTTYPEUID;
                default:
                    return C32_CCD_DOCUMENTTYPEUID;
            }
        }

        public static XMLChartDocumentType DetermineDocumentTypeFromXml(string xml)
        {
            // Null or empty input returns UNKNOWN without building a checker.
            if (string.IsNullOrEmpty(xml))
            {
                return XMLChartDocumentType.UNKNOWN;
            }

            var clinicalDocumentTypeChecker = new ClinicalDocumentTypeChecker(xml);

            // The first check that returns true decides the kind, so a document that would pass
            // several checks is classified by whichever comes first here. Reordering these checks
            // changes results.
            if (clinicalDocumentTypeChecker.IsUscdiCcdDocument())
            {
                return XMLChartDocumentType.USCDI_CCD;
            }
            if (clinicalDocumentTypeChecker.IsCcdaCCdDocument())
            {
                return XMLChartDocumentType.CCDA_CCD;
            }
            if (clinicalDocumentTypeChecker.IsC32CcdDocument())
            {
                return XMLChartDocumentType.C32_CCD;
            }
            if (clinicalDocumentTypeChecker.IsCcrDocument())
            {
                return XMLChartDocumentType.CCR;
            }
            if (clinicalDocumentTypeChecker.IsQrdaDocument())
            {
                return XMLChartDocumentType.QRDA;
            }
            if (clinicalDocumentTypeChecker.IsCarePlanDocument())
            {
                return XMLChartDocumentType.CAREPLAN;
            }
            if (clinicalDocumentTypeChecker.isScanDocument())
            {
                return XMLChartDocumentType.SCAN;
            }

            return XMLChartDocumentType.UNKNOWN;
        }

        public static Guid C32_CCD_DOCUMENTTYPEUID = SystemGuid.ListRuleMeasureC32CcdDocumentTypeUid;
        public static Guid CCDA_CCD_DOCUMENTTYPEUID = SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid;
        public static Guid CCR_DOCUMENTTYPEUID = SystemGuid.ListRuleMeasureCcrDocumentTypeUid;
        public static Guid CAREPLAN_DOCUMENTTYPEUID = SystemGuid.ListRuleMeasureCarePlanDocumentTypeUid;
        public static Guid QRDA_DOCUMENTTYPEUID = SystemGuid.ListRuleMeasureCqmDocumentTypeUid;
        public static Guid USCDI_CCD_DOCUMENTTYPEUID = SystemGuid.ListRuleMeasureUscdiCcdDocumentTypeUid;

        public static Guid GetDocumentTypeFromCdaSectionGuid(Guid cdaSection)
        {
            XMLChartDocumentType docType = XMLChartDocumentType.UNKNOWN;

            if (cdaSection == SystemGuid.CdaSectionUscdi)
            {
                docType = XMLChartDocumentType.USCDI_CCD;
            }
            else if (cdaSection == SystemGuid.CdaSectionCcda)
            {
                docType = XMLChartDocumentType.CCDA_CCD;
            }
            else if (cdaSection == SystemGuid.CdaSectionC32)
            {
                docType = XMLChartDocumentType.C32_CCD;
            }
            return ToDocumentTypeId(docType);
        }
    }
}
