/*
 * Maps the practice settings database record into DTOs through AutoMapper and provides read access
 * to it and to the patient portal footer text. The profile defines an address map that the full
 * settings map reuses for its MainAddress member; the service receives typed mappers built from
 * these maps through its constructor. Each read has one overload that opens and disposes its own
 * default object context and another that uses a context the caller already owns. Loading throws
 * NotFoundException when no settings row exists.
 */
using AppService.Core.Models.Settings;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using System;
using Neo.Core;

namespace FrameworkBO.Server.Practice
{
    public class PracticeSettingMappers : Profile
    {
        public PracticeSettingMappers()
        {
            // Plain name-matching map with no member overrides.
            CreateMap<PracticeSettings, AppService.Core.Models.Settings.PracticePrescriptionSettingsDto>();
            CreateMap<PracticeSettings, AppService.Core.Models.Practice.PracticeSettingsDto>()
                .ForMember(d => d.PracticeSettingsId, o => o.MapFrom(s => s.PracticeSettingsUid))
                .ForMember(d => d.PracticeName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.MainAddress, o => o.MapFrom(s => s))
                .ForMember(d => d.PrescriptionSettings, o => o.MapFrom(t =>
                    new AppService.Core.Models.Settings.PracticePrescriptionSettingsDto()
                    {
                        PrintSampleRx = t.PrintSampleRx,
                        FaxControlledSubstances = t.FaxControlledSubstances,
                    }
                ));


            // Flattens the MainAddress and MainPhone sub-objects into a single address DTO;
            // AutoMapper's MapFrom expressions yield null rather than throwing when either
            // sub-object is null.
            CreateMap<PracticeSettings, AppService.Core.Models.Settings.PracticeAddressDto>()
                .ForMember(x => x.PracticeSettingsId, o => o.MapFrom(s => s.PracticeSettingsUid))
                .ForMember(x => x.PracticeName, o => o.MapFrom(s => s.Name))
                .ForMember(x => x.Address1, o => o.MapFrom(s => s.MainAddress.Address1))
                .ForMember(x => x.Address2, o => o.MapFrom(s => s.MainAddress.Address2))
                .ForMember(x => x.City, o => o.MapFrom(s => s.MainAddress.City))
                .ForMember(x => x.State, o => o.MapFrom(s => s.MainAddress.State))
                .ForMember(x => x.Zip, o => o.MapFrom(s => s.MainAddress.Zip))
                .ForMember(x => x.PhoneNumber, o => o.MapFrom(s => s.MainPhone.PhoneNumber));
        }
    }

    public class PracticeSettingsService : FrameworkBO.Server.Interfaces.Practice.IPracticeSettingsService
    {
        private const string PrescriptionSettingsCacheKey = "PracticeSettings.PrescriptionSettings";

        private readonly cyviRix.FrameworkBO.Interfaces.IAppServerDbContext _dbContextProvider;
        private readonly AppService.Frameworks.Core.Mappers.IAutoTypeMapper<PracticeSettings, PracticePrescriptionSettingsDto> _practicePrescriptionSettingsMapper;
        private readonly AppService.Frameworks.Core.Mappers.IAutoTypeMapper<PracticeSettings, PracticeAddressDto> _practiceAddressMapper;
        private readonly AppService.Frameworks.Core.Mappers.IAutoTypeMapper<PracticeSettings, AppService.Core.Models.Practice.PracticeSettingsDto> _practiceSettingsMapper;

        public PracticeSettingsService(
            cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider,
            AppService.Frameworks.Core.Mappers.IAutoTypeMapper<PracticeSettings, PracticePrescriptionSettingsDto> practicePrescriptionSettingsMapper,
            AppService.Frameworks.Core.Mappers.IAutoTypeMapper<PracticeSettings, PracticeAddressDto> practiceAddressMapper,
            AppService.Frameworks.Core.Mappers.IAutoTypeMapper<PracticeSettings, AppService.Core.Models.Practice.PracticeSettingsDto> practiceSettingsMapper
        )
        {
            this._dbContextProvider = dbContextProvider;
            this._practicePrescriptionSettingsMapper = practicePrescriptionSettingsMapper;
            this._practiceAddressMapper = practiceAddressMapper;
            this._practiceSettingsMapper = practiceSettingsMapper;
        }


        public AppService.Core.Models.Practice.PracticeSettingsDto GetPracticeSettings()
        {
            // Mapping finishes inside the using block, so the DTO is complete before the context
            // is disposed.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("PracticeSettingsService.GetPracticeSettings"))
                return GetPracticeSettings(objectContext);
        }

        public AppService.Core.Models.Practice.PracticeSettingsDto GetPracticeSettings(ObjectContext objectContext)
        {
            // Throws NotFoundException when the table has no row.
            var prsDb = LoadPracticeSettingsFromDatabase(objectContext);

            if (prsDb == null)
            {
                return new AppService.Core.Models.Practice.PracticeSettingsDto();
            }

            return _practiceSettingsMapper.Map(prsDb);
        }
        public async System.Threading.Tasks.Task<AppService.Core.Models.Practice.PracticeSettingsDto> GetPracticeSettingsAsync(IObjectContextAsync objectContext)
        {
            var prsDb = await LoadPracticeSettingsFromDatabaseAsync(objectContext);

            if (prsDb == null)
            {
                return new AppService.Core.Models.Practice.PracticeSettingsDto();
            }

            return _practiceSettingsMapper.Map(prsDb);
        }


        /// <summary>
        /// Reads every practice settings row and keeps the first; any further rows are ignored, and
        /// an empty result throws.
        /// </summary>
        private PracticeSettings LoadPracticeSettingsFromDatabase(ObjectContext objectContext)
        {
            var prsFactory = new PracticeSettingsFactory(objectContext);
            var prs = prsFactory.FindAllObjects();
            return System.Linq.Enumerable.FirstOrDefault(prs)
                ?? throw new Ardalis.GuardClauses.NotFoundException("Unable to read from Database", "PracticeSettings");
        }

        private async System.Threading.Tasks.Task<PracticeSettings> LoadPracticeSettingsFromDatabaseAsync(IObjectContextAsync objectContext)
        {
            var dynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            // The fetch specification sets only the entity type and no filter.
            var fs = new FetchSpecification(typeof(PracticeSettings));
            return await objectContext.GetObjectAsync<PracticeSettings>(fs)
                ?? throw new Ardalis.GuardClauses.NotFoundException("Unable to read from Database", "PracticeSettings");
        }

        public string GetCustomPortalFooter()
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("PracticeSettingsService.GetPracticeSettings"))
                return GetCustomPortalFooter(objectContext);
        }

        /// <summary>
        /// Looks up the product parameter by its system Guid and returns its string value. Returns
        /// an empty string when the parameter or its value is missing, so callers never receive
        /// null.
        /// </summary>
        public string GetCustomPortalFooter(ObjectContext objectContext)
        {
            var lppFactory = new ListProductParameterFactory(objectContext);
            var lpp = (ListProductParameterBase)lppFactory.FindObject(SystemGuid.ProductParameter_PatientPortalCustomPortalFooter);
            return lpp?.StringValue ?? string.Empty;
        }
    }
}
