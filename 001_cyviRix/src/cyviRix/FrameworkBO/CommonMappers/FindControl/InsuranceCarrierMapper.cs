/*
 * Registers how an InsuranceCarrier becomes its find-control DTO. Private helpers derive members
 * with no direct source: the clearinghouse id comes from an attached electronic payer, excluded
 * provider ids come from a relation property, and preferred laboratory ids are parsed out of the
 * OrderDefaults XML fragment. The procedure-code and service-site mappings are left unset.
 */
using AutoMapper;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class InsuranceCarrierMapper : Profile
    {
        public InsuranceCarrierMapper()
        {
            CreateMap<InsuranceCarrier, AppService.Core.Models.FindControl.FcInsuranceCarrierDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.CorporationUid))
                .ForMember(d => d.PreferredLaboratoriesUid, o => o.MapFrom(s => GetPreferredLaboratoriesUid(s.OrderDefaults)))
                .ForMember(d => d.ClearinghouseUid, o => o.MapFrom(s => GetClearinghouseUid(s)))
                .ForMember(d => d.RelInsuranceCarrierProviderExclusion, o => o.MapFrom(s => GetInsuranceCarrierProvidersUid(s)))
                .ForMember(d => d.ProcedureCodeMapping, o => o.Ignore())
                .ForMember(d => d.ServiceSiteMapping, o => o.Ignore());
            ;
        }

        /// <summary>
        /// Returns Guid.Empty when the carrier has no ElectronicPayer property value or that payer
        /// has no clearinghouse id.
        /// </summary>
        private Guid GetClearinghouseUid(InsuranceCarrier entityObject)
        {
            var electronicPayer = entityObject.GetProperty<ListElectronicPayer>("ElectronicPayer");
            return electronicPayer?.ClaimClearingHouseUid ?? Guid.Empty;
        }

        /// <summary>
        /// Returns null rather than an empty list when the exclusion relation is absent. Otherwise,
        /// each related row adds its ProviderUid, in the order the read-only list gives them.
        /// </summary>
        private IList<Guid> GetInsuranceCarrierProvidersUid(InsuranceCarrier entityObject)
        {
            var rel = entityObject.GetProperty<RelInsuranceCarrierProviderExclusionRelation>("RelInsuranceCarrierProviderExclusionCorporation");
            if (rel != null)
            {
                return rel.GetReadOnlyList().Select(p=>p.ProviderUid).ToList();
            }
            return null;
        }

        private IList<Guid> GetPreferredLaboratoriesUid(string orderDefaults)
        {
            var lst = new List<Guid>();
            if (!string.IsNullOrEmpty(orderDefaults))
            {
                // OrderDefaults may hold several sibling elements, so it is wrapped in a single
                // root element to form a document that XDocument.Parse accepts.
                XDocument doc =
                    XDocument.Parse(@"<root>" + orderDefaults + @"</root>");
                var value = XUtil.GetElementAttributeValue(doc, "//Control[@Name='findTextControlPreferredLaboratories']", "Guid");
                if (!string.IsNullOrEmpty(value))
                {
                    // The attribute holds ids separated by semicolons, so "G1;G2" gives a two-item
                    // list. An empty or malformed piece, such as one left by a trailing semicolon,
                    // makes the Guid constructor throw.
                    var guids = value.Split(';');
                    foreach (var guid in guids)
                    {
                        var gUid = new Guid(guid);
                        lst.Add(gUid);
                    }
                }
            }
            return lst;
        }
    }
}
