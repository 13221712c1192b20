/*
 * One async call that loads a user's patient print ListReport list inside the IObjectContextAsync
 * passed by the caller.
 */
using AppService.Core.Models.Users.Settings;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FrameworkBO.Server.UserSettings;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    public interface IPatientPrintSettings
    {
        Task<List<ListReport>> GetPatientPrintAsync(IObjectContextAsync objectContext, Guid currentUserUid);
    }
}
