/*
 * Declares one call that takes several template Guids plus visit, attachment type, recipient
 * provider and patient Guids, and returns a CommandResult.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public interface IFormGenerateFromTemplateService
    {
        CommandResult GenerateRxConsentFromVisit(ObjectContext objectContext, IList<Guid> templateUids, Guid visitUid, Guid attachmentTypeUid, Guid receipientProviderUid, Guid patientUid);
    }
}
