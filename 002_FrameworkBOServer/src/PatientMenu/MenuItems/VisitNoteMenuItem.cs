/*
 * Registers the "ViewNote" item with its display order but contributes no entries:
 * CreateMenuItemAsync returns a new empty list whatever the context.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class VisitNoteMenuItem : PatientMenuItemBase
    {
        public VisitNoteMenuItem()
            : base("ViewNote", PatientMenuItemDisplayOrder.VisitNoteDisplayOrder)
        {

        }

        public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
        {
            var details = new List<ActionMenuDetailDto>();
            return Task.FromResult(details);
        }
    }
}
