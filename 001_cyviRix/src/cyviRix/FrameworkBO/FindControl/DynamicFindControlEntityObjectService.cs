/*
 * Builds the search qualifier for find controls whose business object is a dynamic entity. Two
 * business object names get their own base condition: "ListUserDefinedData" is limited to the
 * behavior's FindTableUid, and "ViewFindFormattingModelCDA" is limited to a fixed set of root
 * object types. Required parameters, additional parameters and search-text conditions are then
 * added on top of that. Every other business object is handled entirely by the base service.
 */
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FindControl;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using cyviRix.FrameworkBO.Interfaces;
using AppService.Frameworks.Core.Mappers;

namespace cyviRix.FrameworkBO.FindControl
{
    /// <summary>
    /// Service to handle DynamicEntityObject Find Controls
    /// </summary>
    public class DynamicFindControlEntityObjectService : FindControlBaseService
    {
        public DynamicFindControlEntityObjectService(ListFindControlBehavior findControlBehavior, IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper)
            : base(findControlBehavior, uiBehaviorMapper)
        {
        }

        protected override Neo.Core.Qualifiers.DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var qua = new DynamicQualifier();

            switch (find.BusinessObject)
            {
                // User-defined list rows share one source, so the find table's uid is the
                // condition that picks out this list's rows.
                case "ListUserDefinedData":
                    {
                        qua.AppendCondition("FindTableUid", find.FindTableUid);
                        break;
                    }
                case "ViewFindFormattingModelCDA":
                    {
                        // Splitting on ';' leaves leading spaces, e.g. " Visit". The Trim and the
                        // length check below turn these into "Patient", "Visit", "VisitProcedure"
                        // and "CDA", and would drop any empty entry.
                        var objects = "Patient; Visit; VisitProcedure; CDA".Split(';');
                        // The Or group matches a row whose RootObjectType equals any one of the
                        // listed types. The group is closed before the conditions appended later,
                        // so those are combined with the group as a whole.
                        qua.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                        foreach (var o in objects)
                        {
                            if (o.Trim().Length > 0)
                            {
                                qua.AppendCondition("RootObjectType", DynamicQualifier.ComparisonType.EqualTo, o.Trim());
                            }
                        }
                        qua.EndGroupCondition();
                        break;
                    }
                default:
                {
                    // Returning here skips the required, additional and search-text appends below,
                    // so only the base implementation decides the qualifier for these objects.
                    return base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);
                }
            }

            //Append required search parameters to the query
            if (isRequiredSearch)
            {
                //Append nested required search parameters
                AppendRequiredSearchParameters(qua, searchDto.RequiredSearchParameters);
            }

            // Both the wrapper and its inner collection may be null, and an empty collection is
            // skipped the same way.
            if (searchDto.AdditionalSearchParameters != null && searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null && searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditioalSearchParameters(qua, searchDto.AdditionalSearchParameters.AdditionalSearchParameters, cols);
            }

            //Append search conditions
            AppendSearchColumns(qua, find, searchDto.SearchText);

            return qua;
        }
    }
}
