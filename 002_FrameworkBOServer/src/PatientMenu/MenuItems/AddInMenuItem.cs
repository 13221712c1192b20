/*
 * Turns the current user's saved add-ins into patient menu entries, keeping only those whose id is
 * among the add-ins of the patient toolstrip type. Nothing is produced when WinForms items are
 * excluded or when either lookup returns null. Each add-in that passes becomes one entry that
 * shows the add-in's name, is tagged with this item's name and carries the add-in id as the
 * AddInId parameter.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.AppointmentQueue;
using Neo.Core;
using FrameworkBO.Server.Interfaces.PatientMenu;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class AddInMenuItem : PatientMenuItemBase
	{
		private IUserSettingAddins _userSettingAddins;
		public AddInMenuItem(IUserSettingAddins userSettingAddins) :base("addIn"
			, PatientMenuItemDisplayOrder.AddInDisplayOrder)
		{
			_userSettingAddins = userSettingAddins;
		}

		public async override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
		{
			var details = new List<ActionMenuDetailDto>();
			if (createContext.IncludeWinFormsItems == false)
			{
				return details;
			}

			var objectContext = createContext.ObjectContext;
			var currentUserUid = createContext.CurrentUserId;

			var addIns = await this._userSettingAddins.LoadUserSettingAddins(objectContext, currentUserUid);
			if (addIns == null)
			{
				return details;
			}

			var addInIds = await this._userSettingAddins.GetAddInIdsByType(objectContext, SystemGuid.AddInType_PatientToolstrip);
			if (addInIds == null)
			{
				return details;
			}
			foreach (var addIn in addIns)
			{
				// Add-ins the user has that are not toolstrip add-ins are skipped, so the result
				// is the overlap of both lookups, kept in the user's order.
				if (addInIds.Contains(addIn.AddInUid) == false) { continue; }

				var detail = new ActionMenuDetailDto()
				{
					MenuText = addIn.Name,
					Name = this.Name
				};
				detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
				detail.Parameters.Add("AddInId", addIn.AddInUid.ToString());
				details.Add(detail);
			}
			return details;
		}
	}

}
