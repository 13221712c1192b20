/*
 * Looks up one category code record by its external id and returns it as a DTO. The query runs
 * through a factory bound to the ObjectContext the caller passes in, so the caller owns that
 * context's lifetime. The entity then goes to the injected mapper, and the AutoMapper profile
 * below declares the entity-to-DTO map.
 */
using AppService.Core.Models.Financials.Clearinghouse.eMedix;
using AppService.Frameworks.Core.Mappers;
using AutoMapper;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Financials.Clearinghouse
{
    public class CategoryCodeService : ICategoryCodeService
    {
        private readonly IAutoTypeMapper<ListCategoryCode, CategoryCodeDto> _categoryCodeMapper;
        private readonly IAppServerDbContext _appServerDbContext;

        public CategoryCodeService(IAutoTypeMapper<ListCategoryCode, CategoryCodeDto> categoryCodeMapper,
            IAppServerDbContext appServerDbContext)
        {
            _categoryCodeMapper = categoryCodeMapper;
            _appServerDbContext = appServerDbContext;
        }

        public CategoryCodeDto GetCategoryCode(ObjectContext objectContext, string categoryCodeExternalId)
        {
            var listCategoryCode = new ListCategoryCodeFactory(objectContext)
                .FindFirst("ExternalId = {0}", categoryCodeExternalId);
            return _categoryCodeMapper.Map(listCategoryCode);
        }
    }

    public class CategoryCodeMapper : Profile
    {
        public CategoryCodeMapper()
        {
            // No member rules are configured, so AutoMapper pairs properties by matching names
            // only.
            CreateMap<ListCategoryCode, CategoryCodeDto>();
        }

    }
}
