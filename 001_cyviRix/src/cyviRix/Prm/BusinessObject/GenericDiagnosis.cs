using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The ICD-9 codes that mark a patient pregnant or lactating for the drug screening (beside the diagnosis names
    /// the screening knows itself): supervision of pregnancy and high-risk pregnancy (V22, V23), pregnant state
    /// (V22.2); lactating mother (V24.1).
    /// </summary>
    public static class GenericDiagnosis
    {
        public static List<string> GetPregnancyDiagnosisList(ObjectContext objectContext)
        {
            return new List<string> { "V22.0", "V22.1", "V22.2", "V23.0", "V23.1", "V23.2", "V23.3", "V23.4", "V23.5", "V23.7", "V23.8", "V23.9" };
        }

        public static List<string> GetLactationDiagnosisList(ObjectContext objectContext)
        {
            return new List<string> { "V24.1" };
        }
    }
}
