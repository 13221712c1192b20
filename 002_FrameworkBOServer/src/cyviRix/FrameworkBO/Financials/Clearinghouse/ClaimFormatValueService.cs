/*
 * Reads claim format values through the caller's object context and returns them as DTOs, either
 * one by id or every value of a given type.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Financials.ClaimFormatValue;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Financials.Clearinghouse
{
   public class ClaimFormatValueService : IClaimFormatValueService
   {
      private readonly IAutoTypeMapper<ClaimFormatValue, ClaimFormatValueDto> _claimFormatValueMapper;

      public ClaimFormatValueService(IAutoTypeMapper<ClaimFormatValue, ClaimFormatValueDto> claimFormatValueMapper)
      {
         _claimFormatValueMapper = claimFormatValueMapper;
      }

      public ClaimFormatValueDto GetClaimFormatValue(ObjectContext objectContext, Guid claimFormatValueUid)
      {
         var claimFormatValue = new ClaimFormatValueFactory(objectContext).FindObject(claimFormatValueUid);
         // An unknown id returns null instead of throwing.
         if (claimFormatValue == null)
         {
            return null;
         }
         var dto = _claimFormatValueMapper.Map(claimFormatValue);
         return dto;
      }

      /// <summary>
      /// Get the list of ClaimFormatValueDtos by the given claimFormatValueTypeUid
      /// </summary>
      /// <param name="objectContext"></param>
      /// <param name="claimFormatValueTypeUid"></param>
      /// <returns></returns>
      public IEnumerable<ClaimFormatValueDto> GetClaimFormatValuesByType(ObjectContext objectContext, Guid claimFormatValueTypeUid)
      {
         // Filters on ClaimFormatValueTypeUid, so an unknown type id gives an empty result rather
         // than an error.
         var collection = new ClaimFormatValueFactory(objectContext).Find("ClaimFormatValueTypeUid = {0}", claimFormatValueTypeUid);

         // A null result from Find becomes an empty list, so callers never receive null from this
         // method.
         if (collection == null)
         {
            return new List<ClaimFormatValueDto>();
         }

         // ToList maps every entity right away instead of deferring the mapping until the result
         // is enumerated.
         return collection.Select(cfv => _claimFormatValueMapper.Map(cfv)).ToList();
      }
   }
}
