using AppService.Core.Models.Common;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    /// <summary>
    /// User defined data (External Type) mapper between BO and DTOs
    /// </summary>
    public class ExternalTypeMapper : Profile
    {
        public ExternalTypeMapper()
        {
            // Null, empty or whitespace names become an empty string, so the DTO name is never
            // null.
            this.CreateMap<ListUserDefinedData, ExternalTypeDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.UserDefinedDataUid))
                .ForMember(d => d.Name, o => o.MapFrom(s => !string.IsNullOrWhiteSpace(s.Name)? s.Name: string.Empty));
        }
    }
}
