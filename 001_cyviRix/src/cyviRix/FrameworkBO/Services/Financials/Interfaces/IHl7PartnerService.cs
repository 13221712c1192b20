/*
 * Declares a lookup of one Hl7PartnerDto by Guid within a caller's ObjectContext.
 */
using AppService.Core.Models.Financials.Hl7Partner;
using System;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IHl7PartnerService
    {
        Hl7PartnerDto GetHl7Partner(Neo.Core.ObjectContext objectContext, Guid hl7PartnerUid);
    }
}
