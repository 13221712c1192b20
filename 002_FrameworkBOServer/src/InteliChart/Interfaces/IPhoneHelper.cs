/*
 * Returns a phone number as a string from one of four sources: an InsurancePlan or a Corporation
 * with a phone-type Guid, a raw number string, or an InsurancePlan_OutOfDate_DTO read through an
 * ObjectContext.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IPhoneHelper
    {
        string GetPhoneByType(InsurancePlan ip, Guid phoneType);
        string GetPhoneByType(Corporation corp, Guid phoneType);
        string GetPhone(string phoneNumber);
        string GetPhone(ObjectContext objectContext, InsurancePlan_OutOfDate_DTO insurancePlanDto);
    }
}
