using System.Collections.Generic;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// A loaded chart document: the parts read from it through its field mapping.
    /// </summary>
    public interface IChartDocument
    {
        ChartDocument_DocumentInformation GetDocumentInformation(ObjectContext oc);
        ChartDocument_BasicDemographics GetBasicDemographics(ObjectContext oc);
        List<ChartDocument_Medication> GetMedicationList(ObjectContext oc);
        List<ChartDocument_MedicationAllergy> GetMedicationAllergyList(ObjectContext oc);
        List<ChartDocument_Problem> GetProblemList(ObjectContext oc);
    }
}
