/*
 * Common base for patient menu items that stores each item's name and display order. Subclasses
 * build their entries in CreateMenuItemAsync and copy Name into each one.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public abstract class PatientMenuItemBase : IPatientMenuItem
    {
        public abstract Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext);

        protected PatientMenuItemBase(string name, int displayOrder)
        {
            Name = name;
            DisplayOrder = displayOrder;
        }
        public string Name { get; }
        public int DisplayOrder { get; }
    }
}
