/*
 * Adds a single desktop-only "Send Message to Patient" entry with both the selected-patient and
 * the patient portal account filters set to Show. Unlike the clinical items, it sets no security
 * ids.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class SendMessageToPatientMenuItem : SinglePatientMenuItemBase
    {

        /// <summary>
        /// true marks the item desktop-only, so SinglePatientMenuItemBase skips it for other
        /// clients.
        /// </summary>
        public SendMessageToPatientMenuItem()
            : base("sendMessageToPatient", PatientMenuItemDisplayOrder.SendMessageToPatient, true)
        {

        }

        protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Send Message to Patient",
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasAPatientPortalAccountFilter] = ActionMenuFilterShowHideTypes.Show;
            return detail;
        }
    }
}
