/*
 * Runs the ePA request flow for a visit medication. The internal step checks the context and posts
 * an SPO request first when the formulary marks the drug as specialty. It then calls the
 * caller-supplied function to create and validate the initiation. SpoAndValidate returns only the
 * validity flag. SendSpoAndEpaRequest, when the result is valid, sets the status to SendingRequest
 * and posts, returning the mapped ePA status. When the result is invalid, it returns a failure
 * carrying the message's HTML error text.
 */
using System;
using Neo.Core;
using AppService.Core.Exceptions;
using AppService.Core.Models.Medication.Epa;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using static cyviRix.FrameworkBO.Util.Surescripts.Epa.EpaInitiation;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    public class EpaRequestService : IEpaRequestService
    {
        public EpaRequestService()
        {
        }

        public bool SpoAndValidate(
            ObjectContext objectContext,
            RelVisitMedication relVisitMedication,
            Func<RelVisitMedication, ObjectContext, (bool isValid, EpaInitiation epaInitiation, EPAInitiationMessage message)> createAndValidate,
            PRMServerContext serverFromPrm = null)
        {
            (bool isValid, EpaInitiation _, _) = SpoAndValidateInternal(objectContext, relVisitMedication, createAndValidate, serverFromPrm);
            return isValid;
        }

        public CommandResult<EpaResultDto> SendSpoAndEpaRequest(
            ObjectContext objectContext,
            RelVisitMedication relVisitMedication,
            Func<RelVisitMedication, ObjectContext, (bool isValid, EpaInitiation epaInitiation, EPAInitiationMessage message)> createAndValidate,
            PRMServerContext serverFromPrm = null)
        {
            (bool isValid, EpaInitiation epaInitiation, EPAInitiationMessage message) = SpoAndValidateInternal(objectContext, relVisitMedication, createAndValidate, serverFromPrm);
            if (isValid)
            {
                relVisitMedication.ePAStatus = RelVisitMedication.ePAStatuss.SendingRequest;
                // The status is set before posting, so the result reports SendingRequest unless
                // PostePARequest records SentFailed.
                return SendEpaRequest(relVisitMedication, epaInitiation);
            }

            // A null relVisitMedication reaches this line with a null message, so the text after
            // the colon is empty.
            return CommandResult.Failure<EpaResultDto>($"Invalid epa message: {message?.ErrorMessage}");
        }

        /// <summary>
        /// Send EPA Request (PA Transport)
        /// </summary>
        /// <returns>
        /// PAStatus
        /// </returns>
        public CommandResult<EpaResultDto> SendEpaRequest(RelVisitMedication relVisitMedication, EpaInitiation epi)
        {
            // A null epi skips posting, and the result only maps the current ePA status.
            epi?.PostePARequest();

            var dto = new EpaResultDto
            {
                Status = EpaResultMapper.Map(relVisitMedication.ePAStatus)
            };

            // Becomes a CommandResult through an implicit conversion from EpaResultDto.
            return dto;
        }

        private (bool isValid, EpaInitiation epaInitiation, EPAInitiationMessage message) SpoAndValidateInternal(
            ObjectContext objectContext,
            RelVisitMedication relVisitMedication,
            Func<RelVisitMedication, ObjectContext, (bool isValid, EpaInitiation epaInitiation, EPAInitiationMessage message)> createAndValidate,
            PRMServerContext server = null)
        {
            // A null context throws, whereas a null medication returns an invalid tuple without
            // calling createAndValidate.
            Throw.IfNull(objectContext, nameof(objectContext));

            if (relVisitMedication == null)
            {
                return (false, null, null);
            }

            // The SPO request is posted whenever the specialty flag is true, before validation and
            // whatever its outcome.
            if (relVisitMedication.FormularyXML.IsSpecialtySureScripts == true)
            {
                SpoInitiation.PostSpoRequest(objectContext, relVisitMedication, Guid.Empty, server);
            }

            return createAndValidate(relVisitMedication, objectContext);
        }
    }
}
