/*
 * Entry point for partner statement requests. Each method hands the request's responsible party
 * external ids and a fixed integration partner uid to an injected creator. It then maps the
 * returned creation request onto a response DTO with the static AutoMapper.Mapper. Any exception
 * is logged to the batch process log and becomes a failure result with a generic message, so
 * callers never receive the exception itself. The maps this relies on are those the mapper
 * profiles define for these type pairs.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Partner.Statements;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    public class PartnerStatementService : IPartnerStatementService
    {
        private readonly IPartnerStatementCreateStatementsForPartner partnerStatementCreateStatementsForPartner;

        private readonly IPartnerStatementCreateStatementXmlFile partnerStatementCreateStatementXmlFile;

        public PartnerStatementService(IPartnerStatementCreateStatementsForPartner partnerStatementCreateStatementsForPartner, IPartnerStatementCreateStatementXmlFile partnerStatementCreateStatementXmlFile)
        {
            this.partnerStatementCreateStatementsForPartner = partnerStatementCreateStatementsForPartner;
            this.partnerStatementCreateStatementXmlFile = partnerStatementCreateStatementXmlFile;
        }

        public AppService.Frameworks.Validation.CommandResult<PartnerStatementCreationResultDto> CreateStatementsForPartner(PartnerStatementRequestDto requestDto)
        {
            try
            {
                // Only the id list is passed on, so SkipPdfGeneration on the request DTO is not
                // read here. A null requestDto throws inside the try and also ends as a failure
                // result.
                var partnerStatementCreationRequest = partnerStatementCreateStatementsForPartner.CreateStatements(requestDto.ResponsiblePartyExternalIds, SystemGuid.ListIntegrationPartnerPartnerStatementUid);

                return AutoMapper.Mapper.Map<PartnerStatementCreationResultDto>(partnerStatementCreationRequest);
            }
            catch (Exception exception)
            {
                BatchProcessLogger.Current.Error("Partner CreateStatementsForPartner InternalServerError", exception);

                // default supplies null for the value, because the DTO type is a class.
                return CommandResult.Failure<PartnerStatementCreationResultDto>("Unable to create requested statements - see BatchProcessLogging log file.", default);
            }
        }

        public AppService.Frameworks.Validation.CommandResult<ClearGageStatementCreationDto> CreateStatementsForClearGage(ClearGateStatementRequest requestDto)
        {
            try
            {
                // Same path as CreateStatementsForPartner, but with the ClearGage integration
                // partner uid and the ClearGage response DTO, whose map fills ClearGageId from
                // PartnerId.
                var partnerStatementCreationRequest = partnerStatementCreateStatementsForPartner.CreateStatements(requestDto.ResponsiblePartyExternalIds, SystemGuid.ListIntegrationPartnerClearGageUid);

                return AutoMapper.Mapper.Map<ClearGageStatementCreationDto>(partnerStatementCreationRequest);
            }
            catch (Exception exception)
            {
                BatchProcessLogger.Current.Error("Partner CreateStatementsForClearGage InternalServerError", exception);

                return CommandResult.Failure<ClearGageStatementCreationDto>("Unable to create requested statements - see BatchProcessLogging log file.", default);
            }
        }

        public AppService.Frameworks.Validation.CommandResult<PartnerStatementCreateStatementXmlFileResultDto> CreateStatementXmlFile(PartnerStatementRequestDto requestDto)
        {
            try
            {
                // Uses the XML file creator instead of the statements creator, with the partner
                // statement integration uid. Only IsSuccess, Error and BatchProcessName exist on
                // the response, so only those values reach the caller.
                var partnerStatementCreationRequest = partnerStatementCreateStatementXmlFile.CreateStatementXmlFile(requestDto.ResponsiblePartyExternalIds, SystemGuid.ListIntegrationPartnerPartnerStatementUid);

                return AutoMapper.Mapper.Map<PartnerStatementCreateStatementXmlFileResultDto>(partnerStatementCreationRequest);
            }
            catch (Exception exception)
            {
                BatchProcessLogger.Current.Error("Partner GenerateStatementXmlFile InternalServerError", exception);

                return CommandResult.Failure<PartnerStatementCreateStatementXmlFileResultDto>("Unable to generate statement xml file - see BatchProcessLogging log file.", default);
            }
        }
    }
}
