/*
 * Adds a single "Update Appointment" entry with the patient-schedule filter set to Show, tagged
 * with the Schedule security id.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using System.Collections.Generic;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class UpdateAppointmentMenuItem : SinglePatientMenuItemBase
    {
        /// <summary>
        /// No isWinFormsItem argument is passed, so unlike the other SinglePatientMenuItemBase
        /// subclasses here, this entry is built for every client.
        /// </summary>
        public UpdateAppointmentMenuItem()
            : base("mcUpdateAppt", PatientMenuItemDisplayOrder.UpdateAppointmentDisplayOrder)
        {

        }

        protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Update Appointment",
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasAPatientScheduleFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.SecurityIds = new List<string>() { "Schedule"};
            return detail;
        }
    }
}
