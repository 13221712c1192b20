/*
 * An AutoMapper profile that maps HL7Partner entities to Hl7PartnerDto by matching member names.
 */
using AppService.Core.Models.Financials.Hl7Partner;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Financials.Hl7Partner
{
   public class Hl7PartnerMapper : Profile
   {
      public Hl7PartnerMapper()
      {
         CreateMap<Prm.BusinessObject.HL7Partner, Hl7PartnerDto>();
      }
   }
}
