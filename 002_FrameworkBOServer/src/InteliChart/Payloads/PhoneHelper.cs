/*
 * Reduces phone records on insurance plans and corporations to digit-only strings. Each lookup
 * walks the four phone slots in order and returns the first slot that yields any digits, or null
 * when none do. The type-filtered lookups choose slots by PhoneTypeUid. The DTO overload loads the
 * plan through its factory and ignores the phone type. Corporation and DTO lookups go through
 * GetPhone, which caps the result at ten digits. The insurance-plan type lookup strips non-digits
 * inline and keeps every digit.
 */
using System;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using JetBrains.Annotations;
using Neo.Core;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FrameworkBO.Server.InteliChart.Payloads;

[UsedImplicitly]
public class PhoneHelper : IPhoneHelper
{
    public string GetPhoneByType(InsurancePlan ip, Guid phoneType)
    {
        // Slot order sets priority, so Phone is tried before Phone2, Phone3 and Phone4.
        var list = new List<Phone>{ip.Phone, ip.Phone2, ip.Phone3, ip.Phone4};
        foreach( var phone in list)
        {
            if(phone == null || phone.PhoneTypeUid!= phoneType){ 
                continue;
            }
            // No ten-digit cap is applied here, so "(555) 123-4567 x89" returns "555123456789" in
            // full.
            var ret = Regex.Replace(phone.PhoneNumber ?? "", "[^\\d]", "");
            if(!string.IsNullOrEmpty(ret)){
                return ret; 
            }
        }

        return null;
    }

    public string GetPhoneByType(Corporation corp, Guid phoneType)
    {
        var list = new List<Phone>{corp.Phone1, corp.Phone2, corp.Phone3, corp.Phone4};
        foreach( var phone in list)
        {
            if(phone == null || phone.PhoneTypeUid!= phoneType){ 
                continue;
            }
            var ret = GetPhone(phone.PhoneNumber);
            if(!string.IsNullOrEmpty(ret)){
                return ret; 
            }
        }

        return null;
    }

    public string GetPhone(string phoneNumber)
    {
        if(string.IsNullOrEmpty(phoneNumber))
            return null;
        string ret = Regex.Replace(phoneNumber, "[^\\d]", "");
        if(!string.IsNullOrEmpty(ret)){
            // Keeps the first ten digits. For example, "+1 (555) 123-4567" strips to "15551234567"
            // and is cut to "1555123456".
            return ret.Length > 10 ? ret.Substring(0,10) : ret ;
        }

        return null;
    }

    public string GetPhone(ObjectContext objectContext, InsurancePlan_OutOfDate_DTO insurancePlanDto)
    {
        // The plan is loaded by the DTO's InsurancePlanUid. Its slots are then tried in order
        // whatever their phone type.
        var ip = new InsurancePlanFactory(objectContext).FindObject(insurancePlanDto.InsurancePlanUid);
        string ret = GetPhone(ip.Phone?.PhoneNumber);
        if(!string.IsNullOrEmpty(ret)){ return ret;}
        ret = GetPhone(ip.Phone2?.PhoneNumber);
        if(!string.IsNullOrEmpty(ret)){ return ret;}
        ret = GetPhone(ip.Phone3?.PhoneNumber);
        if(!string.IsNullOrEmpty(ret)){ return ret;}
        ret = GetPhone(ip.Phone4?.PhoneNumber);
        if(!string.IsNullOrEmpty(ret)){ return ret;}

        return null;
    }
}
