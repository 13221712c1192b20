/*
 * Holds one nested two-value enum; the class itself has no data members.
 */
namespace AppService.Core.Models.Medication
{
    public class DrugSearch
    {
        public enum ViewSearchDrugsAndSigsProcedureEnum
        {
            ViewSearchDrugsAndSigsByUids,
            ViewSearchGenerics
        }

    }
}
