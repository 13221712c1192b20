/*
 * Registers a plain AutoMapper map from InsurancePayerContact to the employer insurance-contact
 * DTO, matching members by name only.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class InsuranceContactMapper : Profile
    {
        public InsuranceContactMapper()
        {
            CreateMap<InsurancePayerContact, AppService.Core.Models.FindControl.FcInsuranceContactForEmployerDto>();
                         
         }
    }
}
