using System.Collections.Generic;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>The body of a medication history response: the medications found.</summary>
    public class RxHistoryResponse
    {
        public List<RxMedicationWithType> RxMedication { get; set; } = new List<RxMedicationWithType>();
    }
}
