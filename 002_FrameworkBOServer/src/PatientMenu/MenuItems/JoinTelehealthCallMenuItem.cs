/*
 * Supplies one "Join the Call" entry and passes isWinFormsItem true to the base. Its only filter
 * setting is ShowFirst for the existing-call-participant group, and it carries no security ids or
 * parameters.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class JoinTelehealthCallMenuItem : SinglePatientMenuItemBase
	{
		public JoinTelehealthCallMenuItem() : base("telehealthAppointment"
			, PatientMenuItemDisplayOrder.JoinTelehealthCallDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Join the Call",
				Name = this.Name
			};
			detail.Filters[(int)ActionMenuGroupTypes.ExistingCallParticipant] = ActionMenuFilterShowHideTypes.ShowFirst;
			return detail;
		}
	}
}
