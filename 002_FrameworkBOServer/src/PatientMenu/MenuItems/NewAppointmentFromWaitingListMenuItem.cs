/*
 * Supplies one "New Appointment" entry and passes isWinFormsItem true to the base. The entry is
 * shown first for the waiting-list filter group and is gated by the schedule security id.
 */
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class NewAppointmentFromWaitingListMenuItem : SinglePatientMenuItemBase
	{
		public NewAppointmentFromWaitingListMenuItem() : base("mcAppointmentFromWL"
			, PatientMenuItemDisplayOrder.NewAppointmentFromWaitingListDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			// Dividers are requested both before and after this entry, and it is the only item
			// here that sets both.
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "New Appointment",
				Name = Name,
				ShowDividerBefore = true,
				ShowDividerAfter = true,
			};

			detail.Filters[(int) ActionMenuGroupTypes.ShowWaitingListDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"schedule",
			};

			return detail;
		}
	}
}
