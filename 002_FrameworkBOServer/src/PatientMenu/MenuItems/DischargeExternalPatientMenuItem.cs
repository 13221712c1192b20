/*
 * Supplies one "Discharge" entry and passes isWinFormsItem true to the base. The entry is shown
 * first only for the charge-capture filter group.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class DischargeExternalPatientMenuItem : SinglePatientMenuItemBase
	{
		public DischargeExternalPatientMenuItem() : base("discharge"
			, PatientMenuItemDisplayOrder.DischargeExternalPatientDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			// ShowDividerAfter is true, and unlike most entries no security ids are attached.
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Discharge",
				Name = this.Name,
				ShowDividerAfter = true,
			};
			detail.Filters[(int)ActionMenuGroupTypes.ShowChargeCaptureDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			return detail;
		}
	}
}
