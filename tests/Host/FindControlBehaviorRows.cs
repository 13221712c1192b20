using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Tests.Host
{
    /// <summary>The behaviour row by which the start's find-control factory makes a find control's service for a user.</summary>
    internal static class FindControlBehaviorRows
    {
        /// <summary>Adds (unsaved) the row naming <typeparamref name="TService"/> for the business object, its key and one shown column.</summary>
        internal static void Add<TService>(ObjectContext context, string id, string name, string businessObject, string primaryKey, string displayColumn)
        {
            var behavior = new ListFindControlBehaviorFactory(context).CreateObject();
            behavior.Id = id;
            behavior.Name = name;
            behavior.BusinessObject = behavior.EditBusinessObject = businessObject;
            behavior.AllowedTokenType = (int)TokenType.User;
            behavior.ServiceAQN = typeof(TService).AssemblyQualifiedName;
            behavior.ColumnsConfig = JsonConvert.SerializeObject(new FindControlColumnsConfigDto
            {
                PrimaryKey = primaryKey,
                PrimaryDisplayName = displayColumn,
                Columns = new[] { new FindControlColumnConfigItemDto { ColumnName = displayColumn } }
            });
        }
    }
}
