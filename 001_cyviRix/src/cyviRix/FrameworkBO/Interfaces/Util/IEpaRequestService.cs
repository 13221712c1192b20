/*
 * Declares how an EPA request for a visit medication is sent, either alone or together with an SPO
 * step, with validation supplied by the caller.
 */
using System;
using AppService.Core.Models.Medication.Epa;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Util
{
    public interface IEpaRequestService
    {
        /// <summary>
        /// createAndValidate is supplied by the caller and returns a tuple of an isValid flag, the
        /// EpaInitiation and its initiation message. serverFromPrm is optional and defaults to
        /// null.
        /// </summary>
        bool SpoAndValidate(
            ObjectContext objectContext, RelVisitMedication relVisitMedication,
            Func<
                RelVisitMedication,
                ObjectContext,
                (bool isValid, EpaInitiation epaInitiation, EpaInitiation.EPAInitiationMessage message)>
                createAndValidate, PRMServerContext serverFromPrm = null);

        CommandResult<EpaResultDto> SendSpoAndEpaRequest(
            ObjectContext objectContext,
            RelVisitMedication relVisitMedication,
            Func<RelVisitMedication, ObjectContext, (bool isValid, EpaInitiation epaInitiation, EpaInitiation.EPAInitiationMessage message)> createAndValidate, PRMServerContext serverFromPrm = null);

        CommandResult<EpaResultDto> SendEpaRequest(
            RelVisitMedication relVisitMedication,
            EpaInitiation epi);
    }
}
