/*
 * Adds a single desktop-only "Review Past Notes" entry, shown with the selected-patient filter and
 * tagged with the ClinicalInformation and RPN security ids.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using System.Collections.Generic;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class ReviewPastNotesMenuItem : SinglePatientMenuItemBase
    {
        /// <summary>
        /// The true argument makes the base return no entry for clients that don't include WinForms
        /// items.
        /// </summary>
        public ReviewPastNotesMenuItem()
            : base("mcReviewPastNotes", PatientMenuItemDisplayOrder.ReviewPastNotesDisplayOrder, true)
        {

        }

        protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Review Past Notes",
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.SecurityIds = new List<string>() { "ClinicalInformation", "RPN"};
            return detail;
        }
    }
}
