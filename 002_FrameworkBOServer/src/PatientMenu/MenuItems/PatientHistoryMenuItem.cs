/*
 * Adds a single desktop-only "Patient History" entry, shown with the selected-patient filter and
 * tagged with the ClinicalInformation and Hx security ids.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using System.Collections.Generic;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class PatientHistoryMenuItem : SinglePatientMenuItemBase
    {
        /// <summary>
        /// The true argument marks the item desktop-only, so SinglePatientMenuItemBase returns an
        /// empty list for other clients.
        /// </summary>
        public PatientHistoryMenuItem()
            : base("mcHx", PatientMenuItemDisplayOrder.PatientHistoryDisplayOrder, true)
        {
            
        }

        protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient History",
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.SecurityIds = new List<string>() { "ClinicalInformation", "Hx" };
            return detail;
        }
    }
}
