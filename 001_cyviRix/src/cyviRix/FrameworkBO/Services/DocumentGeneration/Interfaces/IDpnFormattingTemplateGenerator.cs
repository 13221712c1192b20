/*
 * Renders a formatting template for one visit procedure into the requested stream type for the
 * current user. restrictedPatient defaults to null, so callers that have no restricted-patient
 * data can leave it out.
 */
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces {
   public interface IDpnFormattingTemplateGenerator {
      string GenerateFormattingTemplate(
         ListFormattingTemplate formattingTemplate, 
         TXTextControl.StringStreamType streamType, 
         VisitProcedure visitProcedure, 
         ObjectContext objectContext, 
         CurrentUserDto currentUser, 
         RestrictedPatient restrictedPatient = null);
   }
}
