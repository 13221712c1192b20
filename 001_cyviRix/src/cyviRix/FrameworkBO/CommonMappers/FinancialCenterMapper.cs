/*
 * Registers an AutoMapper map from FinancialCenter to FinancialCenterDto, sending
 * FinancialCenterUid to Id and ExternalID to ExternalId; other members follow AutoMapper's
 * same-name matching.
 */
using AppService.Core.Models.Common;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    /// <summary>
    /// Financial Center field mapper between BO and DTOs
    /// </summary>
    public class FinancialCenterMapper : Profile
    {
        public FinancialCenterMapper()
        {
            this.CreateMap<FinancialCenter, FinancialCenterDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.FinancialCenterUid))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID));
        }
    }
}
