/*
 * Two async calls inside an IObjectContextAsync: one loads the ListAddIn entries for a user, the
 * other lists add-in Guids of one add-in type.
 */
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using FrameworkBO.Server.UserSettings;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    public interface IUserSettingAddins
    {
        System.Threading.Tasks.Task<System.Collections.Generic.List<ListAddIn>> LoadUserSettingAddins(IObjectContextAsync objectContext, System.Guid currentUserUid);
        System.Threading.Tasks.Task<System.Collections.Generic.List<System.Guid>> GetAddInIdsByType(IObjectContextAsync objectContext, System.Guid addInTypeId);
    }
}
