/*
 * Supplies one "New Superbill" entry and passes isWinFormsItem true to the base. Its filters match
 * the charge capture entry: ShowAll for unfinalized charges and the finance panel, and ShowFirst
 * for encounter and encounter-with-charges. It also uses the same BillingFunctions and
 * tracksuperbills security ids.
 */
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class NewSuperbillMenuItem : SinglePatientMenuItemBase
	{
		public NewSuperbillMenuItem() : base("newSuperbill"
			, PatientMenuItemDisplayOrder.NewSuperbillDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			// Unlike the charge capture entry, this one has no provider check and is not flagged
			// to open locally.
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "New Superbill",
				Name = this.Name,
			};
			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.HasHealthFinancePanelOpen] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ShowEncounterWithChargesDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"BillingFunctions",
				"tracksuperbills"
			};

			return detail;
		}
	}
}
