using System;
using System.Linq;
using AppService.Core.Models.Common;
using AppService.Core.Models.Macros;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Macros
{
    /// <summary>
    /// Keeps the rights rows (RelMacroGroupSecurity) of a macro group. Changes are left in the object context; the
    /// caller saves it with the group.
    /// </summary>
    public class MacroGroupSecurityService : IMacroGroupSecurityService
    {
        /// <summary>
        /// Adds or updates one row per detail: a detail whose MacroGroupSecurityUid names no row gets a new row (under
        /// that uid, or a new one when it is empty); a detail without a MacroGroupUid takes the DTO's. Rows the DTO
        /// leaves out are kept.
        /// </summary>
        public ValidationResults SaveMacroGroupSecurity(ObjectContext objectContext, MacroGroupSecurityDto macroGroupSecurityDto)
        {
            var factory = new RelMacroGroupSecurityFactory(objectContext);
            foreach (var detail in macroGroupSecurityDto.RelMacroGroupSecurityList ?? Enumerable.Empty<MacroGroupSecurityDetail>())
            {
                var security = detail.MacroGroupSecurityUid == Guid.Empty ? null : factory.FindObject(detail.MacroGroupSecurityUid);
                if (security == null)
                {
                    security = factory.CreateObject(detail.MacroGroupSecurityUid == Guid.Empty ? Guid.NewGuid() : detail.MacroGroupSecurityUid);
                }

                security.MacroGroupUid = detail.MacroGroupUid == Guid.Empty ? macroGroupSecurityDto.MacroGroupUid : detail.MacroGroupUid;
                security.UserUid = detail.UserUid;
                security.UserGroupUid = detail.UserGroupUid;
                security.NewAllowed = Convert.ToBoolean(detail.NewAllowed);
                security.ModifyAllowed = Convert.ToBoolean(detail.ModifyAllowed);
                security.DeleteAllowed = Convert.ToBoolean(detail.DeleteAllowed);
                security.IsLockedBySystem = detail.IsLockedBySystem;
                security.UserDefined = detail.UserDefined;
            }

            return new ValidationResults();
        }

        /// <summary>
        /// The default right of a new group: one row naming neither a user nor a user group (everyone), allowed to add,
        /// modify and delete, not locked by the system and not user defined.
        /// </summary>
        public ValidationResults AddDefaultSecurityForNewMacroGroup(ObjectContext objectContext, ListMacroGroup macroGroup)
        {
            var security = new RelMacroGroupSecurityFactory(objectContext).CreateObject(Guid.NewGuid());
            security.MacroGroupUid = macroGroup.MacroGroupUid;
            security.NewAllowed = true;
            security.ModifyAllowed = true;
            security.DeleteAllowed = true;
            return new ValidationResults();
        }

        /// <summary>
        /// Nothing in this program calls it, and MacroGroupUserSecurityDetails carries no members to fill.
        /// </summary>
        public MacroGroupUserSecurityDetails GetMacroGroupSecuritiesByUser(ObjectContext objectContext, Guid currentUserId)
        {
            throw new NotImplementedException("MacroGroupSecurityService.GetMacroGroupSecuritiesByUser");
        }
    }
}
