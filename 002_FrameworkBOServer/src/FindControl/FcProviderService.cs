/*
 * Find-control service for providers that limits every search to active users and formats the
 * result rows. Search adds an IsActiveUser = "1" parameter to the caller's search DTO, creating
 * the parameter container and list when they are absent, then hands off to the base search.
 * ConvertToSearchResultJObject turns each hit into a row. It resolves column names as property
 * paths, labels the active flag as text, and expands phone values into display text plus number
 * and type keys.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcProviderService : FindControlBaseService
    {

        public FcProviderService(FindControlBaseServiceDependencies dependencies) : base(dependencies) { }

        public override CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto)
        {
            var find = FindControlBehavior;
            // Without a BusinessObject there is nothing to search, so the failure names the find
            // table instead.
            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<FindControlResultDto>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            // Only show active users.
            var qparam = new FindControlSearchParameterItemDto
            {
                ColumnName = "IsActiveUser",
                Value = "1"
            };
            // The DTO passed in is changed in place, so the caller's object still carries the
            // extra parameter after the call. A newly created container gets the type OR.
            if (searchDto.AdditionalSearchParameters == null)
            {
                searchDto.AdditionalSearchParameters = new FindControlAdditionalSearchParametersDto
                {
                    Type = FindControlAdditionalSearchParametersType.OR,
                    AdditionalSearchParameters = new System.Collections.Generic.List<FindControlSearchParameterItemDto>()
                };
            }

            if (searchDto.AdditionalSearchParameters.AdditionalSearchParameters == null)
            {
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters = new System.Collections.Generic.List<FindControlSearchParameterItemDto>() { qparam };
            }
            else
            {
                // The parameter is appended to any that already exist. How it combines with them
                // depends on the container's Type, which for a container the caller supplied stays
                // as the caller set it.
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Add(qparam);
            }
            return base.Search(objectContext, userId, searchDto);
        }



        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            var objToJsonMapper = new JObject(); // New Dynamic Object
            foreach (var col in cols.Columns)
            {
                try
                {
                    // The column name is resolved as a property path rather than as a single
                    // property name.
                    var eoVal = eo.GetPropertyPath(col.ColumnName, false);
                    if (eoVal == null)
                    {
                        continue;
                    }
                    // Convert to better strings
                    if (col.ColumnName == "IsActiveUser")
                    {
                        // Equals(1) matches only a boxed int 1, so 1 becomes "User" and 0 becomes
                        // "External". Any other value, or a value of another numeric type, passes
                        // through unchanged.
                        if (eoVal.Equals(1))
                        {
                            eoVal = "User";
                        }
                        else if (eoVal.Equals(0))
                        {
                            eoVal = "External";
                        }
                    }

                    // Convert Phone to a more detailed display.
                    if (eoVal.GetType() == typeof(Phone))
                    {
                        // One phone column yields three keys. For column "Phone1" they are
                        // "Phone1", "Phone1.PhoneNumber" and "Phone1.PhoneType", and the two
                        // detail keys hold a JSON null when the part is null.
                        objToJsonMapper[col.ColumnName] = JToken.FromObject(((Phone)eoVal).ToString());
                        objToJsonMapper[col.ColumnName + ".PhoneNumber"] = ((Phone)eoVal).PhoneNumber == null ? null : JToken.FromObject(((Phone)eoVal).PhoneNumber);
                        objToJsonMapper[col.ColumnName + ".PhoneType"] = ((Phone)eoVal).PhoneType == null ? null : JToken.FromObject(((Phone)eoVal).PhoneType);
                        continue;
                    }


                    objToJsonMapper[col.ColumnName] = JToken.FromObject(eoVal);

                }
                catch (Exception ex)
                {
                    //Do nothing if this happens, the FindControl will display an empty result...
                    ex.Message.ToString();
                }
            }

            //Always add the Primary Key (this is needed to add estate usage, gui links etc!!)
            var primaryKeyValue = eo.GetPrimaryKeyValue<Guid>();
            objToJsonMapper["Pk"] = JToken.FromObject(primaryKeyValue);

            return objToJsonMapper;
        }

    }
}
