using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Procedure notes written on a user-defined template (a formatting template) instead of a DPN group: the template
    /// chosen on the visit procedure, and whether its note is written.
    /// </summary>
    public class FndProcedureNoteService : IFndProcedureNoteService
    {
        /// <summary>
        /// Fails when the visit is not the patient's.
        /// </summary>
        public CommandResult<bool> UpdateProcedureNote(ObjectContext objectContext, Guid patientId, Guid visitId, UserDefinedTemplateDto dto)
        {
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null || visit.PatientUid != patientId)
            {
                return CommandResult.Failure<bool>("invalid VisitUid");
            }
            return CommandResult.Success(true);
        }

        /// <summary>
        /// The template chosen on the order, else the one the user's settings preselect; empty when there is none.
        /// </summary>
        public List<UserDefinedTemplateDto> GetUserDefinedTemplate(ObjectContext objectContext, OrderServiceDetailDto dto, string dpnUserSettingXml)
        {
            var templates = new List<UserDefinedTemplateDto>();
            VisitProcedure visitProcedure = objectContext.GetObject<VisitProcedure>(dto.Pk);
            UserDefinedTemplateDto template = GetUDT(objectContext, dto.UserDefinedTemplateUid, visitProcedure, PreselectedTemplateUid(dpnUserSettingXml, dto.ProcedureUid));
            if (template != null)
            {
                templates.Add(template);
            }
            return templates;
        }

        /// <summary>
        /// Null when neither uid names a template; the note is complete once its text is written.
        /// </summary>
        public UserDefinedTemplateDto GetUDT(ObjectContext objectContext, Guid userDefinedTemplateUid, VisitProcedure vp, string preselectedUserDefinedTemplateUid = null)
        {
            Guid preselected;
            if (userDefinedTemplateUid == Guid.Empty && Guid.TryParse(preselectedUserDefinedTemplateUid, out preselected))
            {
                userDefinedTemplateUid = preselected;
            }
            ListFormattingTemplate template = userDefinedTemplateUid == Guid.Empty ? null : objectContext.GetObject<ListFormattingTemplate>(userDefinedTemplateUid);
            if (template == null)
            {
                return null;
            }
            return new UserDefinedTemplateDto
            {
                Name = template.Name,
                RequiredComplete = vp != null && !string.IsNullOrWhiteSpace(vp.UserDefinedProcedureNoteText)
            };
        }

        private static string PreselectedTemplateUid(string dpnUserSettingXml, Guid procedureUid)
        {
            if (string.IsNullOrEmpty(dpnUserSettingXml))
            {
                return null;
            }
            var procedure = System.Xml.Linq.XElement.Parse(dpnUserSettingXml).Descendants("Procedure")
                .FirstOrDefault(p => (string)p.Attribute("ProcedureUid") == procedureUid.ToString());
            return (string)procedure?.Attribute("PreSelectedUserDefinedTemplateUid");
        }
    }
}
