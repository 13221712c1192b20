/*
 * One demographics read for a patient; the caller passes a license-check delegate and an optional
 * visit date that defaults to null.
 */
using System;
using AppService.Core.Models.FND.Demographics;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndDemographicsService
    {
        CommandResult<FndDemographicsDto> GetDemographics(ObjectContext context, Guid patientId, Func<string, bool> hasLicense, DateTime? visitDate = null);
    }
}
