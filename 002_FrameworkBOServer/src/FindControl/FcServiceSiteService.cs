/*
 * Converts service-site entities into search-result rows for the find control. Each configured
 * column with a value is copied, InternalSite is shown as yes/no text instead of a boolean, and
 * the row's key is added under Pk.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Util;
using Neo;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcServiceSiteService : FindControlBaseService
    {
        public FcServiceSiteService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {

        }

        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            var result = new JObject();
            foreach (var col in cols.Columns)
            {
                try
                {
                    var value = eo.GetProperty(col.ColumnName);
                    if (value == null)
                        continue;
                    // InternalSite is cast to bool before formatting. A value of another type
                    // throws, and the catch below drops that column while the rest of the row is
                    // kept.
                    if (col.ColumnName == "InternalSite")
                    {
                        result[col.ColumnName] = JToken.FromObject(FindControlTextUtil.GetValueInYesNoFormat((bool)value));
                    }
                    else
                    {
                        result[col.ColumnName] = JToken.FromObject(value);
                    }
                }
                catch (Exception e)
                {
                    var s = e.Message;
                }
            }
            var pk = eo.GetPrimaryKeyValue<Guid>();
            result["Pk"] = JToken.FromObject(pk);


            return result;
        }

    }
}
