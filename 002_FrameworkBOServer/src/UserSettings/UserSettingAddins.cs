/*
 * Reads add-in data through an async object context. One method runs a named query for the add-ins
 * tied to a user; the other fetches every add-in/type relation and keeps the add-in ids whose type
 * matches.
 */
using System.Linq;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.UserSettings
{
    public class UserSettingAddins : IUserSettingAddins
    {
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<ListAddIn>> LoadUserSettingAddins(IObjectContextAsync objectContext, System.Guid currentUserUid)
        {
            return (await objectContext.GetObjectsAsync<ListAddIn>("LoadUserSettingAddins", "@UserPRMUid", currentUserUid)).ToList();
        }

        public async System.Threading.Tasks.Task<System.Collections.Generic.List<System.Guid>> GetAddInIdsByType(IObjectContextAsync objectContext, System.Guid addInTypeId)
        {
            var addInList = new System.Collections.Generic.List<System.Guid>();
            var fetchsc = new FetchSpecification(typeof(RelAddInType));
            // Fetches every relation row without a filter and matches the type in memory
            // afterwards.
            var addInTypes = await objectContext.GetObjectsAsync<RelAddInType>(fetchsc, false, GetObjectsRules.None, -1);

            if (!addInTypes.Any())
                return addInList;

            // An add-in linked to the requested type by several relation rows has its id added
            // once per row.
            addInList.AddRange(addInTypes.Where(addInType => addInType.AddInTypeUid == addInTypeId).Select(addInType => addInType.AddInUid));
            return addInList;
        }
    }
}
