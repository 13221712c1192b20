/*
 * Looks up one claim clearinghouse by its id in the caller's object context and returns it mapped
 * to a DTO.
 */
using AppService.Core.Models.Financials.Clearinghouse;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Financials.Clearinghouse
{
    public class ClaimClearingHouseService : IClaimClearingHouseService
    {
        private readonly IAutoTypeMapper<ListClaimClearingHouse, ClaimClearingHouseDto> _claimClearingHouseMapper;

        public ClaimClearingHouseService(IAutoTypeMapper<ListClaimClearingHouse, ClaimClearingHouseDto> claimClearingHouseMapper)
        {
            _claimClearingHouseMapper = claimClearingHouseMapper;
        }

        public ClaimClearingHouseDto GetClaimClearingHouse(ObjectContext objectContext, Guid claimClearingHouseUid)
        {
            // Uses the context passed in, so the lookup runs within the caller's unit of work.
            var claimClearingHouse = new ListClaimClearingHouseFactory(objectContext).FindObject(claimClearingHouseUid);

            // An unknown id returns null instead of throwing, so callers must check for it.
            if (claimClearingHouse == null)
            {
                return null;
            }

            var dto = _claimClearingHouseMapper.Map(claimClearingHouse);

            return dto;
        }
    }
}
