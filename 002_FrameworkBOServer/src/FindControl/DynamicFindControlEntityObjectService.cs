/*
 * Specializes the base find control service for dynamic object models. It marks successful
 * initialization results as dynamic, and after the base search columns are appended it adds extra
 * conditions for two business objects.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Server.FindControl
{
    /// <summary>
    /// Application service for the dynamic object models
    /// </summary>
    public class DynamicFindControlEntityObjectService : FindControlBaseService
    {
        public DynamicFindControlEntityObjectService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<FindControlInitDto> GetInitializeUIBehavior()
        {
            var result = base.GetInitializeUIBehavior();
            // A failed result is returned unchanged; only a successful one has a Result to flag.
            if (result.IsSuccess)
            {
                result.Result.IsDynamic = true;
            }
            return result;
        }

        protected override void AppendSearchColumns(DynamicQualifier qualifier, ListFindControlBehavior find, string searchText, IEntityMap entityMap)
        {
            // Base conditions are appended first, and the cases below add to the same qualifier;
            // other business objects get only the base columns.
            base.AppendSearchColumns(qualifier, find, searchText, entityMap);
            switch (find.BusinessObject)
            {
                case "ListUserDefinedData":
                    {
                        // Limits user-defined data rows to the table of this find control.
                        qualifier.AppendCondition("FindTableUid", find.FindTableUid);
                        break;
                    }
                case "ViewFindFormattingModelCDA":
                    {
                        const char splitSymbol = ';';
                        // Splitting on ';' gives "Patient", " Visit", " VisitProcedure" and "
                        // CDA". Each piece is trimmed before use, and the length check skips any
                        // piece that is empty after trimming.
                        var parts = "Patient; Visit; VisitProcedure; CDA".Split(splitSymbol);
                        // The OR group lets a row match when its RootObjectType approximately
                        // matches any one of the listed types.
                        qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                        foreach (var part in parts)
                        {
                            if (part.Trim().Length > 0)
                            {
                                qualifier.AppendCondition("RootObjectType", DynamicQualifier.ComparisonType.Approximately, part.Trim());
                            }
                        }
                        qualifier.EndGroupCondition();
                        break;
                    }
            }
        }
    }
}
