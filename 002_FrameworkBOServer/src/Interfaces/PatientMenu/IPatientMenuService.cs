/*
 * Declares the patient menu. It exposes a read-only dictionary of menu items keyed by string, and
 * async building of action menu details for a user. includeWinFormsItems chooses whether WinForms
 * items are included.
 */
using AppService.Core.Models.AppointmentQueue;
using AppService.Frameworks.Core.Extensions;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FrameworkBO.Server.PatientMenu;

namespace FrameworkBO.Server.Interfaces.PatientMenu
{
    public interface IPatientMenuService
    {
        IReadOnlyDictionary<string, IPatientMenuItem> GetReadOnlyMenuItems();
        Task<ActionMenuDetailsDto> CreateActionMenuDetailsAsync(ObjectContext objectContext, Guid currentUserUid, bool includeWinFormsItems);
    }
}
