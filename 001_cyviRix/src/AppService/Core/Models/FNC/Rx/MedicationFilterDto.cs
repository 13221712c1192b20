/*
 * Nests two filter enums for medication lists; a default-valued ActiveFilterType is ActiveOnly,
 * while a default MaintenanceFilterType is All.
 */
namespace AppService.Core.Models.FNC.Rx
{
    public class MedicationFilterDto
    {
        public enum MaintenanceFilterType
        {
            All,
            MaintenanceOnly,
            NonMaintenanceOnly
        }

        public enum ActiveFilterType
        {
            ActiveOnly,
            All,
            InactiveOnly
        }

    }
}
