/*
 * Looks up one HL7 partner by its id in the caller's object context and returns it mapped to a
 * DTO.
 */
using System;
using AppService.Core.Models.Financials.Hl7Partner;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Financials.Hl7Partner
{
   public class Hl7PartnerService : IHl7PartnerService
   {
      private readonly IAutoTypeMapper<Prm.BusinessObject.HL7Partner, Hl7PartnerDto> _hl7PartnerMapper;

      public Hl7PartnerService(IAutoTypeMapper<Prm.BusinessObject.HL7Partner, Hl7PartnerDto> hl7PartnerMapper)
      {
         _hl7PartnerMapper = hl7PartnerMapper;
      }

      public Hl7PartnerDto GetHl7Partner(ObjectContext objectContext, Guid hl7PartnerUid)
      {
         // Uses the context passed in, so the lookup runs within the caller's unit of work.
         var hl7Partner = new HL7PartnerFactory(objectContext).FindObject(hl7PartnerUid);

         // An unknown id returns null instead of throwing, so callers must check for it.
         if (hl7Partner == null)
         {
            return null;
         }

         var dto = _hl7PartnerMapper.Map(hl7Partner);

         return dto;
      }
   }
}
