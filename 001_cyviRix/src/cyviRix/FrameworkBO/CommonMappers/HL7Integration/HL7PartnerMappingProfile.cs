/*
 * Registers AutoMapper maps between HL7Partner and ToolHL7PartnerDto in both directions. The
 * forward map relies only on matching member names. The reverse map copies shared members but
 * skips several groups of destination members: web-service endpoints and credentials, connection
 * and machine identifiers, row and key bookkeeping, the null-flag members and the related partner
 * collections. It also turns off constructor validation.
 */
using AutoMapper;
using cyviRix;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.HL7Integration
{
    public class HL7PartnerMappingProfile : Profile
    {
        /// <summary>
        /// The forward map has no overrides, so each DTO member needs a same-named (or flattenable)
        /// HL7Partner source, or configuration validation reports it as unmapped.
        /// </summary>
        public HL7PartnerMappingProfile()
        {
            // Map HL7Partner to ToolHL7PartnerDto and back
            CreateMap<HL7Partner, ToolHL7PartnerDto>();

            // Because these members are ignored, mapping a DTO onto an existing HL7Partner leaves
            // their current values unchanged, including stored credentials and child collections.
            // A newly created partner keeps whatever its constructor sets for them.
            // DisableCtorValidation stops AutoMapper from checking that HL7Partner's constructor
            // parameters can be filled from the DTO.
            CreateMap<ToolHL7PartnerDto, HL7Partner>()
                .ForMember(dest => dest.WSOrderURL, opt => opt.Ignore())
                .ForMember(dest => dest.WSResultURL, opt => opt.Ignore())
                .ForMember(dest => dest.WSUsername, opt => opt.Ignore())
                .ForMember(dest => dest.WSPassword, opt => opt.Ignore())
                .ForMember(dest => dest.WSAuthenticateURL, opt => opt.Ignore())
                .ForMember(dest => dest.WSClientId, opt => opt.Ignore())
                .ForMember(dest => dest.WSClientSecret, opt => opt.Ignore())
                .ForMember(dest => dest.WSApiKey, opt => opt.Ignore())
                .ForMember(dest => dest.DralanoURL, opt => opt.Ignore())
                .ForMember(dest => dest.MailboxURL, opt => opt.Ignore())
                .ForMember(dest => dest.ClientID, opt => opt.Ignore())
                .ForMember(dest => dest.MachineID, opt => opt.Ignore())
                .ForMember(dest => dest.InboundConnID, opt => opt.Ignore())
                .ForMember(dest => dest.OutboundConnID, opt => opt.Ignore())
                .ForMember(dest => dest.Username, opt => opt.Ignore())
                .ForMember(dest => dest.Password, opt => opt.Ignore())
                .ForMember(dest => dest.Dsn, opt => opt.Ignore())
                .ForMember(dest => dest.Row, opt => opt.Ignore())
                .ForMember(dest => dest.PrimaryKeyValues, opt => opt.Ignore())
                .ForMember(dest => dest.PrimaryKeyColumns, opt => opt.Ignore())
                .ForMember(dest => dest.SendPortNull, opt => opt.Ignore())
                .ForMember(dest => dest.ReceivePortNull, opt => opt.Ignore())
                .ForMember(dest => dest.QueueLengthNull, opt => opt.Ignore())
                .ForMember(dest => dest.KeepAliveIntervalNull, opt => opt.Ignore())
                .ForMember(dest => dest.FTPSecureServerNull, opt => opt.Ignore())
                .ForMember(dest => dest.FTPPortNull, opt => opt.Ignore())
                .ForMember(dest => dest.HL7IdMapHL7Partner, opt => opt.Ignore())
                .ForMember(dest => dest.HL7PartnerMessageHL7Partner, opt => opt.Ignore())
                .ForMember(dest => dest.ListLabBillCodeHL7Partner, opt => opt.Ignore())
                .ForMember(dest => dest.PatientPartnerTransactionHL7Partner, opt => opt.Ignore())
                .ForMember(dest => dest.RelHL7PartnerInsurancePlanHL7Partner, opt => opt.Ignore())
                .ForMember(dest => dest.RelHL7PartnerPatientConsentHL7Partner, opt => opt.Ignore())
                .ForMember(dest => dest.TransmissionDataHL7Partner, opt => opt.Ignore())
                .DisableCtorValidation();
        }
    }
}
