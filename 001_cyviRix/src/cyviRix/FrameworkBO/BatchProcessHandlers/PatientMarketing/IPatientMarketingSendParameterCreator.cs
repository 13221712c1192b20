namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing
{
    using System.Xml.Linq;
    using Util.BatchProcessing.PatientMarketing;

    /// <summary>
    /// Reads what a patient marketing batch sends from the batch's parameter XML.
    /// </summary>
    public interface IPatientMarketingSendParameterCreator
    {
        PatientMarketingSendParameters Convert(XDocument xd);
    }
}
