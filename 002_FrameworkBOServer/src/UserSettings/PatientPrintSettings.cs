/*
 * Loads the list reports a user may use for patient printing. It runs the named query
 * GetPatientPrintForUser with the user's id as @UserPRMUid and returns the rows as a list.
 */
using AppService.Core.Models.Users.Settings;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.Server.UserSettings
{
    public class PatientPrintSettings : IPatientPrintSettings
    {
        public async Task<List<ListReport>> GetPatientPrintAsync(IObjectContextAsync objectContext, Guid currentUserUid)
        {
            // The caller supplies and owns the object context; this method neither creates nor
            // disposes it.
            return (await objectContext.GetObjectsAsync<ListReport>("GetPatientPrintForUser", "@UserPRMUid", currentUserUid))
                .ToList();
        }
    }
}
