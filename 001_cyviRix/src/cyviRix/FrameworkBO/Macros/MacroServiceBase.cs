using AppService.Core.Models.Macros;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Macros
{
    /// <summary>
    /// What the macro services share: the macro definitions a user may run, finding or creating the
    /// macro a definition is saved to, the fields every macro kind saves, and deleting a macro.
    /// </summary>
    public abstract class MacroServiceBase
    {
        /// <summary>
        /// The active macros of the user's macro groups (a user in no group sees the groups named
        /// "Common" and "System"). Macros that need a visit are left out when there is none;
        /// patientRequired keeps only the macros whose PatientRequired flag has that value.
        /// </summary>
        protected static List<MacroDefinitionDto> GetMacroDefinitionsByUserId(ObjectContext objectContext, Guid currentUserId, bool hasVisit, bool patientRequired)
        {
            IEntityObjectList<RelMacroGroupUser> relMacroGroupUsers = new RelMacroGroupUserFactory(objectContext).Find("UserUid = {0}", currentUserId);

            FluentDynamicQualifier qualifier = new FluentDynamicQualifier().AppendCondition("Inactive", false);
            qualifier.AppendCondition("PatientRequired", patientRequired);
            if (!hasVisit)
            {
                qualifier.AppendCondition("VisitRequired", false);
            }

            if (relMacroGroupUsers.Any())
            {
                qualifier.AppendInCondition("MacroGroupUid", relMacroGroupUsers.Select(x => x.MacroGroupUid).ToArray());
            }
            else
            {
                qualifier.AppendInCondition("MacroGroup.Name", new List<string> { "Common", "System" });
            }

            FetchSpecification fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListMacro), true))
            {
                Qualifier = qualifier.Qualifier,
                Spans = new[] { "ListMacroDiagnosis", "ListMacroProcedure", "RelMacroTextEditor" }
            };

            return objectContext.GetObjects<ListMacro>(fetchSpecification).Select(x => x.Map<MacroDefinitionDto>()).ToList();
        }

        /// <summary>
        /// The stored macro with this id; a new one when the id is empty, all zeros or not stored.
        /// </summary>
        protected static ListMacro GetOrCreateMacro(ObjectContext objectContext, string id)
        {
            ListMacro macro = null;
            if (!String.IsNullOrEmpty(id) && id != Guid.Empty.ToString())
            {
                macro = objectContext.GetObject<ListMacro>(Guid.Parse(id));
            }
            return macro ?? objectContext.CreateObject<ListMacro>();
        }

        /// <summary>
        /// Name, description, text and group of the definition; a new macro starts active.
        /// </summary>
        protected static void UpdateCommonMacroData(ObjectContext objectContext, MacroDefinitionDto macroDefinition, ListMacro macro)
        {
            macro.Name = macroDefinition.Name;
            macro.Description = macroDefinition.Description;
            macro.Text = macroDefinition.Text;
            macro.MacroGroupUid = Guid.Parse(macroDefinition.MacroGroup.MacroGroupId);
            if (macro.IsCreated)
            {
                macro.Inactive = false;
            }
        }

        /// <summary>
        /// The stored macro's definition; a failure when no macro has this id.
        /// </summary>
        public CommandResult<MacroDefinitionDto> GetMacro(ObjectContext objectContext, Guid macroId)
        {
            ListMacro macro = objectContext.GetObject<ListMacro>(macroId);
            if (macro == null)
            {
                return CommandResult.Failure<MacroDefinitionDto>($"Macro {macroId} not found");
            }
            return CommandResult.Success(macro.Map<MacroDefinitionDto>());
        }

        /// <summary>
        /// Deletes a user-defined macro; a system macro is refused with an error in a successful
        /// result, and an id that is not stored reports "Macro Deleted".
        /// </summary>
        public CommandResult<MacroDeleteResultDto> DeleteMacro(ObjectContext objectContext, Guid macroId)
        {
            ListMacro macro = objectContext.GetObject<ListMacro>(macroId);
            MacroDeleteResultDto dto = new MacroDeleteResultDto() { Id = macroId.ToString(), Name = macro?.Name };

            if (macro != null)
            {
                if (!macro.IsUserDefined)
                {
                    dto.Errors.Add($"System Macro {dto.Name} can not be Deleted");
                    return CommandResult.Success(dto);
                }

                macro.Delete();
                objectContext.SaveChanges();
            }

            dto.Deleted.Add(dto.Name != null ? $"Macro {dto.Name} Deleted" : "Macro Deleted");

            return CommandResult.Success(dto);
        }
    }
}
