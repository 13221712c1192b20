/*
 * Adds the "VALVIVEX Rounds" entry only for users who are providers. The async override checks
 * provider status first and returns an empty list for anyone else. Otherwise the base
 * implementation runs, and CreateMenuItem supplies the entry itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class ChargeCaptureMenuItem : SinglePatientMenuItemBase
	{
		public ChargeCaptureMenuItem() : base("chargeCapture"
			, PatientMenuItemDisplayOrder.ChargeCaptureDisplayOrder
			, isWinFormsItem: false)
		{
		}

		/// <summary>
		/// Check User is Provide first, if not they can't "see" this menu item
		/// </summary>
		public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
		{
			// The provider lookup runs synchronously against the object context, and the
			// non-provider path returns an already completed task.
			var isProvider = UserPRM.IsProvider(createContext.ObjectContext, createContext.CurrentUserId);
			if (isProvider == false)
			{
				return Task.FromResult(new List<ActionMenuDetailDto>());
			}
			return base.CreateMenuItemAsync(createContext);
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "VALVIVEX Rounds",
				Name = this.Name
			};
			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.HasHealthFinancePanelOpen] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int) ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ShowEncounterWithChargesDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			// Unlike most entries here, this one is flagged to open locally, and it needs the
			// BillingFunctions and tracksuperbills security ids.
			detail.IsOpenLocally = true;
			detail.SecurityIds = new List<string>()
			{
				"BillingFunctions",
				"tracksuperbills"
			};

			return detail;
		}
	}
}
