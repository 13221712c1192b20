/*
 * Overrides how one search result is turned into JSON. For each configured column it reads the
 * entity's property and converts UseAsDefault from a boolean into the yes/no text helper's format.
 * Null values are omitted, and any column that throws while being read or converted is silently
 * skipped, so one bad column never fails the whole row. The primary key is always added as "Pk".
 */
using System;

using AppService.Core.Models.FindControl;

using FrameworkBO.Server.Interfaces.FindControl;
using FrameworkBO.Server.Util;

using Neo.Core;

using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcChcViewFindSFScheduleDetailService : FindControlBaseService
    {
        public FcChcViewFindSFScheduleDetailService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            JObject result = new JObject();

            foreach (var column in cols.Columns)
            {
                try
                {
                    object value = null;
                    if (column.ColumnName == "UseAsDefault")
                    {
                        // The cast assumes the property holds a bool; a null or other type throws
                        // and the empty catch drops the column.
                        value = FindControlTextUtil.GetValueInYesNoFormat((bool)eo.GetProperty(column.ColumnName));
                    }
                    else
                    {
                        value = eo.GetProperty(column.ColumnName);
                    }

                    // Null values are skipped, so missing columns simply don't appear in the row.
                    if (value == null)
                    {
                        continue;
                    }

                    result[column.ColumnName] = JToken.FromObject(value);
                }
                catch (Exception)
                {
                }
            }

            // The key is read outside the per-column try, so a failure here is not swallowed.
            var pkValue = eo.GetPrimaryKeyValue<Guid>();
            result["Pk"] = JToken.FromObject(pkValue);

            return result;
        }
    }
}
