/*
 * Registers an AutoMapper profile that turns ListProcedure business objects into ProcedureDto.
 */
using AutoMapper;

using AppService.Core.Models.Lists;

namespace cyviRix.FrameworkBO.VELVENO
{
    public class ProcedureMapper : AutoMapper.Profile
    {
        public ProcedureMapper()
        {
            // Three members are renamed explicitly (ProcedureUid, IDDescription,
            // IDDescriptionWithModifiers). The rest map by matching names.
            this.CreateMap<cyviRix.Prm.BusinessObject.ListProcedure, ProcedureDto>()
                .ForMember(x => x.ProcedureId, o => o.MapFrom(s => s.ProcedureUid))
                .ForMember(x => x.DescriptionAndCode, o => o.MapFrom(s => s.IDDescription))
                .ForMember(x => x.DescriptionAndCodeWithModifiers, o => o.MapFrom(s => s.IDDescriptionWithModifiers));
        }
    }
}
