/*
 * Chooses the template id for a patient portal visit summary. It starts from the product
 * parameter's system template, or Guid.Empty when that parameter is absent. If a clinical note
 * type configuration user setting is configured and both it and the visit exist,
 * TemplateInterpreter picks a template by the visit's clinical note type under the "patientportal"
 * key, with the system template passed as the fallback.
 */
using FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <inheritdoc cref="IPatientPortalSettingService" />
    public class PatientPortalSettingService :  IPatientPortalSettingService
    {

        /// <inheritdoc />
        public Guid GetVisitSummaryTemplateId(ObjectContext objectContext, Guid visitId)
        {
            var systemTemplateId = objectContext.GetObjectFromTable<ListProductParameter>(SystemGuid.ProductParameter_PatientPortal_ViewClinicalSummary)?.GuidValue ?? Guid.Empty;
            var templateConfigurationListId = objectContext.GetObjectFromTable<ListProductParameter>(SystemGuid.ProductParameter_PatientPortal_ClinicalNoteTypeConfigurationUserSetting)?.GuidValue ?? Guid.Empty;
            // A missing configuration parameter, user setting or visit leaves the system template
            // id unchanged.
            if (templateConfigurationListId != Guid.Empty)
            {
                var userSetting = objectContext.GetObjectFromTable<ListUserSetting>(templateConfigurationListId);
                if (userSetting != null)
                {
                    var visit = objectContext.GetObjectFromTable<Visit>(visitId);
                    if (visit != null)
                    {
                         systemTemplateId = TemplateInterpreter.GetTemplateForVisitType(userSetting.ClinicalNoteTypes, visit.ClinicalNoteTypeUid, "patientportal", systemTemplateId);
                    }
                }
            }
            return systemTemplateId;
        }
    }
}
