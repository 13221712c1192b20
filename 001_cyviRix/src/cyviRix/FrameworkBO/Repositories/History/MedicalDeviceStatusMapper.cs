/*
 * An AutoMapper profile that registers the map from ListMedicalDeviceStatus entities to
 * MedicalDeviceStatusDto, matching members by name.
 */
using AppService.Core.Models.History;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.History
{
    public class MedicalDeviceStatusMapper : Profile
    {
        public MedicalDeviceStatusMapper()
        {
            CreateMap<ListMedicalDeviceStatus, MedicalDeviceStatusDto>();
        }
    }
}
