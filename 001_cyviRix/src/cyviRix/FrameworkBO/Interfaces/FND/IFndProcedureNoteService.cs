/*
 * Procedure note operations on user defined templates: updating a note for a visit, listing
 * templates for an order service detail and fetching a single template.
 */
using Neo.Core;
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.DST;
using Newtonsoft.Json;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndProcedureNoteService
    {
        CommandResult<bool> UpdateProcedureNote(ObjectContext objectContext, Guid patientId, Guid visitId, 
            UserDefinedTemplateDto dto);

        /// <summary>
        /// Takes the DPN user setting as a raw XML string alongside the order service detail.
        /// </summary>
        List<UserDefinedTemplateDto> GetUserDefinedTemplate(ObjectContext objectContext, OrderServiceDetailDto dto,
            string dpnUserSettingXml);

        /// <summary>
        /// The preselected template id is a string that defaults to null, not a Guid.
        /// </summary>
        UserDefinedTemplateDto GetUDT(ObjectContext objectContext, Guid userDefinedTemplateUid, 
                cyviRix.Prm.BusinessObject.VisitProcedure vp, string preselectedUserDefinedTemplateUid = null);
    }
}
