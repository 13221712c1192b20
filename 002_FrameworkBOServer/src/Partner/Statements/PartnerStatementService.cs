/*
 * Entry point for three statement operations: creating statements for the generic partner
 * integration, creating them for ClearGage, and creating a statement XML file. Each takes the
 * responsible party external ids from the request DTO. It calls a creator with a fixed integration
 * partner id from SystemGuid, then maps the returned PartnerStatementCreationRequest to that
 * operation's DTO with an injected mapper. Any exception is logged through BatchProcessLogger and
 * turned into a failure CommandResult with a generic message, so the exception never reaches the
 * caller.
 */
using System;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using FrameworkBO.Server.Interfaces.Partner.Statements;
using PartnerStatementCreateStatementXmlFileResultDto = cyviRix.FrameworkBO.Services.Partner.Statements.Models.PartnerStatementCreateStatementXmlFileResultDto;
using PartnerStatementCreationResultDto = cyviRix.FrameworkBO.Services.Partner.Statements.Models.PartnerStatementCreationResultDto;
using PartnerStatementRequestDto = cyviRix.FrameworkBO.Services.Partner.Statements.Models.PartnerStatementRequestDto;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using BatchProcessLogger = cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger;

namespace FrameworkBO.Server.Partner.Statements
{
	public class PartnerStatementService : IPartnerStatementService
	{
		/// <summary>
		/// Shared by both CreateStatements methods, which differ only in the integration partner id
		/// passed and the mapper applied to the result.
		/// </summary>
		private readonly IPartnerStatementCreateStatementsForPartner partnerStatementCreateStatementsForPartner;
		private readonly IPartnerStatementCreateStatementXmlFile partnerStatementCreateStatementXmlFile;

		/// <summary>
		/// All three mappers start from the same request type. The one chosen decides the DTO shape
		/// the caller gets back.
		/// </summary>
		private readonly IAutoTypeMapper<PartnerStatementCreationRequest, ClearGageStatementCreationDto> clearGageStatementMapper;
		private readonly IAutoTypeMapper<PartnerStatementCreationRequest, PartnerStatementCreateStatementXmlFileResultDto> partnerStatementCreateXmlMapper;
		private readonly IAutoTypeMapper<PartnerStatementCreationRequest, PartnerStatementCreationResultDto> partnerStatementCreationMapper;

		public PartnerStatementService(IAutoTypeMapper<PartnerStatementCreationRequest, ClearGageStatementCreationDto> clearGageStatementMapper,
			IAutoTypeMapper<PartnerStatementCreationRequest, PartnerStatementCreateStatementXmlFileResultDto> partnerStatementCreateXmlMapper,
			IAutoTypeMapper<PartnerStatementCreationRequest, PartnerStatementCreationResultDto> partnerStatementCreationMapper,
			IPartnerStatementCreateStatementsForPartner partnerStatementCreateStatementsForPartner,
			IPartnerStatementCreateStatementXmlFile partnerStatementCreateStatementXmlFile)
		{
			this.clearGageStatementMapper = clearGageStatementMapper;
			this.partnerStatementCreateStatementsForPartner = partnerStatementCreateStatementsForPartner;
			this.partnerStatementCreateStatementXmlFile = partnerStatementCreateStatementXmlFile;
			this.partnerStatementCreateXmlMapper = partnerStatementCreateXmlMapper;
			this.partnerStatementCreationMapper = partnerStatementCreationMapper;
		}

		public CommandResult<PartnerStatementCreationResultDto> CreateStatementsForPartner(PartnerStatementRequestDto requestDto)
		{
			try
			{
				// A null requestDto throws here and ends up in the catch block as a failure result
				// rather than an exception.
				var createRequest = this.partnerStatementCreateStatementsForPartner.CreateStatements(requestDto.ResponsiblePartyExternalIds, SystemGuid.ListIntegrationPartnerPartnerStatementUid);
				return this.partnerStatementCreationMapper.Map(createRequest);
			}
			catch (Exception ex)
			{
				// The exception details go only to the batch process log. The caller just gets a
				// pointer to the log file.
				BatchProcessLogger.Current.Error("Partner CreateStatementsForPartner InternalServerError", ex);

				return CommandResult.Failure<PartnerStatementCreationResultDto>("Unable to create requested statements - see BatchProcessLogging log file.");
			}
		}


		public CommandResult<ClearGageStatementCreationDto> CreateStatementsForClearGage(ClearGateStatementRequest requestDto)
		{
			try
			{
				// Same creator as the partner path, but the ClearGage integration partner id
				// selects the ClearGage integration instead.
				var createRequest = this.partnerStatementCreateStatementsForPartner.CreateStatements(requestDto.ResponsiblePartyExternalIds, SystemGuid.ListIntegrationPartnerClearGageUid);
				return this.clearGageStatementMapper.Map(createRequest);
			}
			catch (Exception ex)
			{
				BatchProcessLogger.Current.Error("Partner CreateStatementsForClearGage InternalServerError", ex);

				return CommandResult.Failure<ClearGageStatementCreationDto>("Unable to create requested statements - see BatchProcessLogging log file.");
			}
		}

		public CommandResult<PartnerStatementCreateStatementXmlFileResultDto> CreateStatementXmlFile(PartnerStatementRequestDto requestDto)
		{
			try
			{
				// Uses the XML-file creator but the same generic partner id as
				// CreateStatementsForPartner.
				var createRequest = this.partnerStatementCreateStatementXmlFile.CreateStatementXmlFile(requestDto.ResponsiblePartyExternalIds, SystemGuid.ListIntegrationPartnerPartnerStatementUid);
				return this.partnerStatementCreateXmlMapper.Map(createRequest);
			}
			catch (Exception ex)
			{
				// The logged text says GenerateStatementXmlFile, not the method name, so search
				// the log for that text.
				BatchProcessLogger.Current.Error("Partner GenerateStatementXmlFile InternalServerError", ex);

				return CommandResult.Failure<PartnerStatementCreateStatementXmlFileResultDto>("Unable to generate statement xml file - see BatchProcessLogging log file.");
			}
		}
	}
}
