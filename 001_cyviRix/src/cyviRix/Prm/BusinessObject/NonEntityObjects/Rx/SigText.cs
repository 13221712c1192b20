using System.Xml.Linq;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Rx
{
    /// <summary>
    /// The free-text parts of a SIG as its detail's XML_SIG stores them: one child element per text box of the
    /// SIG writer (tbStartText, tbPostAction, tbPostDosage, tbPostUnit, tbPostRoute, tbPostFrequency, tbPostPRN,
    /// tbEndText). A part the XML lacks has null text; every part is there to read.
    /// </summary>
    public class SigText
    {
        public SigText(string xmlSig)
        {
            XElement root = string.IsNullOrEmpty(xmlSig) ? new XElement("SIG") : XElement.Parse(xmlSig);
            tbStartText = Part(root, nameof(tbStartText));
            tbPostAction = Part(root, nameof(tbPostAction));
            tbPostDosage = Part(root, nameof(tbPostDosage));
            tbPostUnit = Part(root, nameof(tbPostUnit));
            tbPostRoute = Part(root, nameof(tbPostRoute));
            tbPostFrequency = Part(root, nameof(tbPostFrequency));
            tbPostPRN = Part(root, nameof(tbPostPRN));
            tbEndText = Part(root, nameof(tbEndText));
        }

        public SigTextPart tbStartText { get; }
        public SigTextPart tbPostAction { get; }
        public SigTextPart tbPostDosage { get; }
        public SigTextPart tbPostUnit { get; }
        public SigTextPart tbPostRoute { get; }
        public SigTextPart tbPostFrequency { get; }
        public SigTextPart tbPostPRN { get; }
        public SigTextPart tbEndText { get; }

        private static SigTextPart Part(XElement root, string name)
        {
            XElement element = root.Element(name);
            return new SigTextPart { Text = element == null ? null : element.Value };
        }
    }

    /// <summary>One text box's text of a SIG.</summary>
    public class SigTextPart
    {
        public string Text { get; set; }
    }
}
