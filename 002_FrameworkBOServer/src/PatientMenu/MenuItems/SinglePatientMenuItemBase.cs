/*
 * Wraps the one entry a subclass builds in a list and applies the desktop-only rule in one place
 * for every single-entry item. Subclasses then only fill in text, filters and security ids.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    /// <summary>
    /// Base for items that yield exactly one detail. Items built with isWinFormsItem true yield
    /// nothing for non-desktop clients.
    /// </summary>
    public abstract class SinglePatientMenuItemBase : PatientMenuItemBase
    {
        protected bool IsWinFormsOnly { get; }
        protected abstract ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext);

        /// <summary>
        /// isWinFormsItem defaults to false, so items that omit it are built for every client.
        /// </summary>
        protected SinglePatientMenuItemBase(string name, int displayOrder, bool isWinFormsItem = false)
            : base(name, displayOrder)
        {
            IsWinFormsOnly = isWinFormsItem;
        }

        public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
        {
            var details = new List<ActionMenuDetailDto>();
            // Both conditions must hold to suppress the entry: a desktop-only item requested by a
            // client without WinForms items. Otherwise CreateMenuItem is called and its result is
            // added as returned.
            if (!createContext.IncludeWinFormsItems && IsWinFormsOnly)
            {
                return Task.FromResult(details);
            }
            var detail = CreateMenuItem(createContext);
            details.Add(detail);
            return Task.FromResult(details);
        }
    }
}
