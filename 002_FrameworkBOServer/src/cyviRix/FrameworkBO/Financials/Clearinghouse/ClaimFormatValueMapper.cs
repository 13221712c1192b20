/*
 * An AutoMapper profile that maps ClaimFormatValue entities to ClaimFormatValueDto by matching
 * member names.
 */
using AppService.Core.Models.Financials.ClaimFormatValue;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Financials.Clearinghouse
{
   public class ClaimFormatValueMapper : Profile
   {
      public ClaimFormatValueMapper()
      {
         CreateMap<ClaimFormatValue, ClaimFormatValueDto>();
      }
   }
}
