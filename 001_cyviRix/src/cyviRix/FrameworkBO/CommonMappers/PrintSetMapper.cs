/*
 * Registers an AutoMapper map from ListPrintSet to PrintSetDto with no member overrides, so
 * AutoMapper fills members by name matching.
 */
using AutoMapper;

using cyviRix.Prm.BusinessObject;

using AppService.Core.Models.Settings;
using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class PrintSetMapper : Profile
    {
        public PrintSetMapper()
        {
            CreateMap<ListPrintSet, PrintSetDto>()
                ;
        }
    }
}
