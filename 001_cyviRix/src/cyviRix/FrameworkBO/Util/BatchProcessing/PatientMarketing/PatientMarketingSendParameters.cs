using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing
{
    /// <summary>
    /// What a patient marketing batch sends: the template, the channels allowed and the email subject.
    /// </summary>
    public class PatientMarketingSendParameters
    {
        public FormattingTemplateId FormattingTemplateId { get; set; }
        public bool SendAsEmailAllowed { get; set; }
        public bool SendAsTextAllowed { get; set; }
        public string EmailSubject { get; set; }
    }
}
