using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Small helpers shared by the server utilities.
    /// </summary>
    public static class GeneralUtil
    {
        /// <summary>
        /// A tunable constant kept as a product parameter of the given name, or <paramref name="defaultValue"/>
        /// when the database has no value for it.
        /// </summary>
        public static T GetConstantValue<T>(IDBContext dbContext, string name, T defaultValue)
        {
            using (ObjectContext context = dbContext.GetObjectContext("GeneralUtil.GetConstantValue"))
            {
                var parameter = new ListProductParameterFactory(context).FindFirst("ParameterName = {0}", name);
                return parameter == null ? defaultValue : ListProductParameter.GetParameterValue<T>(context, name);
            }
        }
    }
}
