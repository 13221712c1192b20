/*
 * Registers the AutoMapper maps that turn several diagnosis types into DxDto and back, list
 * add-ins into AddInDto, and list procedures into ProcedureDto. The parameterless Init builds the
 * static Mapper from these maps. The overload only adds them to a configuration it is given, so
 * they can be combined with other maps.
 */
using System.Linq;
using cyviRix.Prm.BusinessObject;
using AutoMapper;
using AppService.Core.Models.FNC.AddIn;
using AppService.Core.Models.Lists;


namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// A place for adding automapper maps.
    /// </summary>
    public class AutoMapperConfigureServer
    {
        /// <summary>
        /// http://docs.automapper.org/en/stable/Getting-started.html#inline-configuration
        /// Map is configured during runtime. Possibility to add a configuration class for setting up maps instead of in this class.
        /// </summary>
        public static void Init()
        {
            // Mapper.Initialize sets up the static, process-wide configuration, so static
            // Mapper.Map calls only see these maps once this has run.
            Mapper.Initialize(cfg =>
            {
                Init(cfg);
            });     
        }

        public static void Init(IMapperConfigurationExpression cfg)
        {
            #region maps
            cfg.CreateMap<DxDto, VisitDiagnosis>();
            cfg.CreateMap<IDiagnosis, DxDto>();
            cfg.CreateMap<IDiagnosis, DxDto>();
            cfg.CreateMap<IDiagnosisHcc, DxDto>();
            cfg.CreateMap<VisitDiagnosis, DxDto>();
            cfg.CreateMap<ChargeTicketItemDiagnosis, DxDto>();
            cfg.CreateMap<CppDiagnosis, DxDto>();
            cfg.CreateMap<PatientProblemDiagnosisHistory, DxDto>();
            cfg.CreateMap<SuperbillDiagnosis, DxDto>();
            cfg.CreateMap<DxDto, DxDto>();
            cfg.CreateMap<DxDto, VisitDiagnosis>();

            // AfterMap runs after the member-by-member copy, so AddInTypeUid ends up holding the
            // AddInTypeUid of each related RelAddInTypeAddIn record.
            cfg.CreateMap<ListAddIn, AddInDto>()
               .AfterMap((src, dst) => dst.AddInTypeUid = src.RelAddInTypeAddIn.Select(r => r.AddInTypeUid));

            // Both target members have names that differ from their sources, so they are set by
            // hand after the automatic copy.
            cfg.CreateMap<ListProcedure, ProcedureDto>()
               .AfterMap((src, dst) => {
                   dst.ProcedureId = src.ProcedureUid;
                   dst.DescriptionAndCodeWithModifiers = src.IDDescriptionWithModifiers;
               });
            #endregion
        }
    }
}
