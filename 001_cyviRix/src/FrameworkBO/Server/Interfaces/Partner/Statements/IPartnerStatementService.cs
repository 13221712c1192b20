using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;

namespace FrameworkBO.Server.Interfaces.Partner.Statements
{
    /// <summary>
    /// Interface for client to request information from Dralano
    /// </summary>
    public interface IPartnerStatementService
    {
        /// <summary>
        /// Creates statements for a partner and sends them to the partner's API.
        /// Statements are created as if they were going to go out to the patient, but
        /// instead of routing them to the patient we assume they will be routed to the 
        /// printing and mailing system, or something along those lines, and that we are
        /// assured the statements are going to the client. As in, the partner API will
        /// just take the name of the primary care physician and drop it anywhere.
        /// 
        /// Statement creation is done in the background to the client, so it won't wait
        /// for the statements to be created before it returns.
        /// </summary>
        /// <param name="requestDto"></param>
        /// <returns></returns>
        CommandResult<PartnerStatementCreationResultDto> CreateStatementsForPartner(PartnerStatementRequestDto requestDto);
        /// <summary>
        /// Separate ClearGage path with its own request and result types. It does not take
        /// PartnerStatementRequestDto.
        /// </summary>
        CommandResult<ClearGageStatementCreationDto> CreateStatementsForClearGage(ClearGateStatementRequest requestDto);

        /// <summary>
        /// Uses the same request as CreateStatementsForPartner but returns an XML file result.
        /// </summary>
        CommandResult<PartnerStatementCreateStatementXmlFileResultDto> CreateStatementXmlFile(PartnerStatementRequestDto requestDto);
    }
}
