/*
 * An AutoMapper profile that maps ListClaimClearingHouse entities to ClaimClearingHouseDto by
 * matching member names.
 */
using AppService.Core.Models.Financials.Clearinghouse;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Financials.Clearinghouse
{
    public class ClaimClearingHouseMapper : Profile
    {
        public ClaimClearingHouseMapper()
        {
            CreateMap<ListClaimClearingHouse, ClaimClearingHouseDto>();
        }
    }
}
