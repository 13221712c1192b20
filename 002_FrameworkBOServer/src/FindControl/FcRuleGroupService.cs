/*
 * Serves the rule-group find control with its own conversions from entity to JSON. Search rows
 * copy each configured column that has a value and add the key as Pk. GetItem fetches one object
 * by its primary-key column and returns its columns plus ExternalID, a boolean UserDefined and the
 * key as Id.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FcRuleGroupService : FindControlBaseService
    {
        public FcRuleGroupService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {

        }

        /// <summary>
        /// A column whose read throws is caught and left out, so one bad column does not drop the
        /// whole row; null values are left out too.
        /// </summary>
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

                    result[col.ColumnName] = JToken.FromObject(value);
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

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var lfcb = FindControlBehavior;
            if (lfcb.EditBusinessObject == null)
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {lfcb.Name}");
            var entityMap = ObjectContext.EntityMapFactory.GetMap(lfcb.EditBusinessObject);
            // columns

            var colConfig = GetDefaultColumnsConfigDto();
            // The qualifier matches the configured primary-key column against itemPk, so the fetch
            // targets the single object with that key.
            var qualifer = new DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);
            qualifer.AppendCondition(colConfig.PrimaryKey, itemPk);
            fetchSpec.Qualifier = qualifer.Qualifer;
            var item = objectContext.GetObject(fetchSpec);

            return ConvertToJArray(item, colConfig.Columns);
        }

        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject, FindControlColumnConfigItemDto[] columns)
        {
            var result = new JObject();
            try
            {
                foreach (var column in columns)
                {
                    if (column.Equals("UserDefined") || column.Equals("ExternalID"))
                        continue;
                    var value = (entityObject).GetProperty(column.ColumnName);
                    if (value != null)
                        result[column.ColumnName] = JToken.FromObject(value);
                }
                // ExternalID and UserDefined are read by name after the column loop, so they
                // appear even when the column configuration does not list them.
                var ExternaIDValue = entityObject.GetProperty<string>("ExternalID");
                if (ExternaIDValue != null)
                    result["ExternalID"] = JToken.FromObject(ExternaIDValue);
                var userDefinedValue = entityObject.GetProperty<int>("UserDefined");
                // UserDefined is stored as an integer and only the value 1 becomes true; for
                // example, 0 and 2 both give false.
                result["UserDefined"] = JToken.FromObject(userDefinedValue == 1);
            }
            catch (Exception e)
            {
                // Any failure while reading properties turns the whole item into a failed result
                // carrying the exception message.
                return CommandResult.Failure<JObject>(e.Message);
            }
            var pk = (Guid)entityObject.GetPrimaryKeyValue<Guid>();
            // A single item carries its key as Id, unlike search rows, which use Pk.
            result["Id"] = pk;
            return result;
        }
    }
}
