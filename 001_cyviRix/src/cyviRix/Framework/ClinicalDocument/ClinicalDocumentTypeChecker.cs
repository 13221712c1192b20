using System.Linq;
using System.Xml;

namespace cyviRix.Framework.ClinicalDocument
{
    /// <summary>
    /// Tells the kind of a clinical XML document from its root element and the template ids directly under it.
    /// Text that is no XML matches no kind.
    /// </summary>
    public class ClinicalDocumentTypeChecker
    {
        public const string CcdaCcdTemplateId = "2.16.840.1.113883.10.20.22.1.2";
        public const string CcdaR21Extension = "2015-08-01";
        public const string C32TemplateId = "2.16.840.1.113883.3.88.11.32.1";
        public const string CcdTemplateId = "2.16.840.1.113883.10.20.1";
        public const string QrdaCat1TemplateId = "2.16.840.1.113883.10.20.24.1.1";
        public const string QrdaCat1FrameworkTemplateId = "2.16.840.1.113883.10.20.24.1.2";
        public const string QrdaCat3TemplateId = "2.16.840.1.113883.10.20.27.1.1";
        public const string CarePlanTemplateId = "2.16.840.1.113883.10.20.22.1.15";
        public const string UnstructuredTemplateId = "2.16.840.1.113883.10.20.22.1.10";

        private readonly XmlElement _root;

        public ClinicalDocumentTypeChecker(string xml)
        {
            var document = new XmlDocument();
            try
            {
                document.LoadXml(xml);
                _root = document.DocumentElement;
            }
            catch (XmlException)
            {
                _root = null;
            }
        }

        private bool IsClinicalDocument
        {
            get { return _root != null && _root.LocalName == "ClinicalDocument"; }
        }

        private XmlElement[] TemplateIds
        {
            get { return IsClinicalDocument ? _root.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "templateId").ToArray() : new XmlElement[0]; }
        }

        private bool HasTemplate(string root)
        {
            return TemplateIds.Any(t => t.GetAttribute("root") == root);
        }

        /// <summary>USCDI documents are C-CDA R2.1 CCDs: the CCD template carries the R2.1 extension.</summary>
        public bool IsUscdiCcdDocument()
        {
            return TemplateIds.Any(t => t.GetAttribute("root") == CcdaCcdTemplateId && t.GetAttribute("extension") == CcdaR21Extension);
        }

        public bool IsCcdaCCdDocument()
        {
            return HasTemplate(CcdaCcdTemplateId);
        }

        public bool IsC32CcdDocument()
        {
            return HasTemplate(C32TemplateId) || HasTemplate(CcdTemplateId);
        }

        public bool IsCcrDocument()
        {
            return _root != null && _root.LocalName == "ContinuityOfCareRecord";
        }

        public bool IsQrdaDocument()
        {
            return HasTemplate(QrdaCat1TemplateId) || HasTemplate(QrdaCat1FrameworkTemplateId) || HasTemplate(QrdaCat3TemplateId);
        }

        public bool IsCarePlanDocument()
        {
            return HasTemplate(CarePlanTemplateId);
        }

        /// <summary>A scanned document is a clinical document whose body is no XML (nonXMLBody) or that carries the unstructured template.</summary>
        public bool isScanDocument()
        {
            if (!IsClinicalDocument)
            {
                return false;
            }
            return HasTemplate(UnstructuredTemplateId) || _root.SelectNodes("//*[local-name()='nonXMLBody']").Count > 0;
        }

        /// <summary>True for the continuity-of-care kinds a Direct message may carry as a structured document (USCDI, C-CDA or C32 CCD).</summary>
        public bool IsCcdTypeDocument()
        {
            return IsUscdiCcdDocument() || IsCcdaCCdDocument() || IsC32CcdDocument();
        }
    }
}
