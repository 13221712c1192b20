/*
 * Maps insurance plan business objects to find-control DTOs with AutoMapper, and maps CHC plans in
 * both directions. For the full plan DTO, Id comes from InsurancePlanUid, Phone1 comes from Phone,
 * and OrderDefaults and InsurancePlanChc are left unmapped. Preferred laboratory ids are taken
 * from the OrderDefaults XML text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AppService.Core.Models.FindControl;
using AutoMapper;
using cyviRix.Framework.Xml;
using DB = cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class InsurancePlanMapper : Profile
    {
        public InsurancePlanMapper()
        {
            CreateMap<DB.InsurancePlan, FcInsurancePlanForEmployerDto>();
            CreateMap<DB.InsurancePlan, FcInsurancePlanDto>()
                .ForMember(d => d.Phone1, o => { o.MapFrom(s => s.Phone); })
                .ForMember(d => d.OrderDefaults, o => { o.Ignore(); })
                .ForMember(d => d.Id, o => o.MapFrom(s => s.InsurancePlanUid))
                .ForMember(d => d.PreferredLaboratoriesUid, o => o.MapFrom(s => GetPreferredLaboratoriesUid(s.OrderDefaults)))
                .ForMember(d => d.InsurancePlanChc, o => { o.Ignore(); })
                ;
            CreateMap<DB.ChcInsurancePlan, FcChcInsurancePlanDto>().ReverseMap();
        }

        /// <summary>
        /// Returns an empty list when orderDefaults is null or empty, or when it has no
        /// preferred-laboratories Guid attribute.
        /// </summary>
        private List<Guid> GetPreferredLaboratoriesUid(string orderDefaults)
        {
            var guidValues = new List<Guid>();
            if (!string.IsNullOrEmpty(orderDefaults))
            {
                // The text is wrapped in a root element because it may hold several top-level
                // elements. Malformed XML makes Parse throw.
                var xddomOrder = XDocument.Parse("<root>" + orderDefaults + "</root>");
                var value = XUtil.GetElementAttributeValue(xddomOrder, "//Control[@Name='findTextControlPreferredLaboratories']", "Guid");
                if (!string.IsNullOrEmpty(value))
                {
                    var guids = value.Split(';');
                    foreach (var guid in guids)
                    {
                        // Each ';'-separated part must be a valid Guid, so "a;b" gives two ids. An
                        // empty part, such as one after a trailing ';', makes this constructor
                        // throw.
                        var uid = new Guid(guid);
                        guidValues.Add(uid);
                    }
                }
            }

            return guidValues;
        }
    }
}
