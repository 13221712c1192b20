/*
 * Holds one diagnosis entry of a visit plan, with its display order, an exclude flag and its data
 * as an XML string. IsEmpty parses that string to tell whether it carries anything.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitPlanDiagnosis : EntityObject
    {
        public string DataXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool Exclude { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid VisitDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>Whether the plan holds nothing: no DataXML, or a root without attributes, elements or text.</summary>
        public bool IsEmpty()
        {
            // A null, empty or whitespace-only DataXML counts as empty without being parsed.
            if (string.IsNullOrWhiteSpace(DataXML))
                return true;
            XmlDocument document = new XmlDocument();
            // LoadXml throws XmlException when DataXML is not well-formed, so a malformed value
            // surfaces as an exception instead of as empty or not empty.
            document.LoadXml(DataXML);
            XmlElement root = document.DocumentElement;
            // For example, "<d/>" gives true, while "<d x=\"1\"/>" or "<d>text</d>" gives false.
            return root == null || (!root.HasAttributes && !root.HasChildNodes);
        }
    }

    public class VisitPlanDiagnosisFactory : ObjectFactory<VisitPlanDiagnosis>
    {
        public VisitPlanDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
