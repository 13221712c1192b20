using System.Collections.Generic;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// Reads the parts of one chart document kind, driven by a field-mapping document.
    /// </summary>
    public interface IChartDocumentParser
    {
        ChartDocument_DocumentInformation GetDocumentInformation(ObjectContext oc);
        ChartDocument_BasicDemographics GetBasicDemographics(ObjectContext oc);
        List<ChartDocument_Medication> GetMedicationList(ObjectContext oc);
        List<ChartDocument_MedicationAllergy> GetMedicationAllergyList(ObjectContext oc);
        List<ChartDocument_Problem> GetProblemList(ObjectContext oc);
    }
}
