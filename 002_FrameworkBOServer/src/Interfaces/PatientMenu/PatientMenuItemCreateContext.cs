using System;
using Neo.Core;

namespace FrameworkBO.Server.Interfaces.PatientMenu
{
    /// <summary>
    /// What every menu item gets when the menu is built: the user, the context and whether WinForms-only items are wanted.
    /// </summary>
    public class PatientMenuItemCreateContext
    {
        public Guid CurrentUserId { get; set; }
        public bool IncludeWinFormsItems { get; set; }
        public ObjectContext ObjectContext { get; set; }
    }
}
