using System.Xml.Linq;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Rx
{
    /// <summary>
    /// The free-text parts of a SIG as its detail's XML_SIG stores them: one child element per text box of the
    /// SIG writer (tbStartText, tbPostAction, tbPostDosage, tbPostUnit, tbPostRoute, tbPostFrequency, tbPostPRN,
    /// tbEndText, and the value boxes tbAction, tbDosage, tbUnit, tbRoute, tbFrequency, tbPrn, tbPrnReason, tbVariableDosingConfiguration). A part the XML lacks has null text; every part is there to read.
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
            tbAction = Part(root, nameof(tbAction));
            tbDosage = Part(root, nameof(tbDosage));
            tbUnit = Part(root, nameof(tbUnit));
            tbRoute = Part(root, nameof(tbRoute));
            tbFrequency = Part(root, nameof(tbFrequency));
            tbPrn = Part(root, nameof(tbPrn));
            tbPrnReason = Part(root, nameof(tbPrnReason));
            tbVariableDosingConfiguration = Part(root, nameof(tbVariableDosingConfiguration));
        }

        public SigTextPart tbStartText { get; }
        public SigTextPart tbPostAction { get; }
        public SigTextPart tbPostDosage { get; }
        public SigTextPart tbPostUnit { get; }
        public SigTextPart tbPostRoute { get; }
        public SigTextPart tbPostFrequency { get; }
        public SigTextPart tbPostPRN { get; }
        public SigTextPart tbEndText { get; }
        public SigTextPart tbAction { get; }
        public SigTextPart tbDosage { get; }
        public SigTextPart tbUnit { get; }
        public SigTextPart tbRoute { get; }
        public SigTextPart tbFrequency { get; }
        public SigTextPart tbPrn { get; }
        public SigTextPart tbPrnReason { get; }
        public SigTextPart tbVariableDosingConfiguration { get; }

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
