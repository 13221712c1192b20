/*
 * Registers how a Corporation becomes a find-control corporation DTO by renaming the id and notes
 * fields and turning the numeric UserDefined value into a bool that is true only for 1.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{

    public class CorporationMapper : Profile
    {
        public CorporationMapper()
        {
            CreateMap<Corporation, AppService.Core.Models.FindControl.FcCorporationDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.CorporationUid))
                .ForMember(d => d.Notes, o => o.MapFrom(s => s.CorpNotes))
                .ForMember(d => d.UserDefined, o => o.MapFrom(s => s.UserDefined == 1))
                ;
        }

    }
}
