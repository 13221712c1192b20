/*
 * Configures AutoMapper to turn a ListHistoryGroup into a HistoryGroupDto, taking Name from
 * EffectiveName and HistoryGroupId from HistoryGroupUid through a null-checking helper.
 */
using cyviRix.Prm.BusinessObject;
using AutoMapper;
using AppService.Core.Models.FND.History;
using System;

namespace cyviRix.FrameworkBO.FND.History
{
    public class FndPatientHistoryLinearMapper : Profile
    {
        public FndPatientHistoryLinearMapper()
        {
            CreateMap<ListHistoryGroup, HistoryGroupDto>().ForMember(d => d.Name, o => { o.MapFrom(s=>s.EffectiveName); })
                                                          .ForMember(d => d.HistoryGroupId, o => { o.MapFrom(s => GetHistoryGroupId(s)); });
        }

        /// <summary>
        /// A null source yields Guid.Empty instead of throwing, so the DTO's HistoryGroupId is
        /// always set.
        /// </summary>
        private Guid GetHistoryGroupId(ListHistoryGroup lhg)
        {
            if (lhg != null)
            {
                 return lhg.HistoryGroupUid;
            }
            return Guid.Empty;
        }
    }
}
