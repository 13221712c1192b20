using Neo.Core;
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;

namespace FrameworkBO.Server.InteliChart.Emar.Extensions
{
    public static class ObjectContextNamesExtensions
    {
        /// <summary>
        /// The database server and name behind the context, for the portal's raw queries.
        /// </summary>
        public static (string Server, string Database) GetNames(this ObjectContext objectContext)
        {
            return SqlHelper.GetNames(objectContext);
        }
    }
}
