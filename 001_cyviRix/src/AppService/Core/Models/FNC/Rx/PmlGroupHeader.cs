/*
 * A header for one medication group, holding only its sort item.
 */
namespace AppService.Core.Models.FNC.Rx
{
    public class PmlGroupHeader
    {
        public cyviRix.FrameworkBO.Util.PatientMedicationHxSortItem SortItem { get; set; }
    }
}
