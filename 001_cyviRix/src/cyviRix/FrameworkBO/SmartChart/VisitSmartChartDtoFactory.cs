/*
 * Builds a display DTO from the actions stored under a visit's smart chart. Five injected mappers
 * convert a SmartChartAction into the DTO shape for its type: one shared mapper for the text
 * sections, and one each for services performed, services ordered, diagnoses and medications.
 * Actions are read in list order and routed by SmartChartActionTypeUid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.ValvivexAI;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces.SmartChart;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.SmartChart
{
    public class VisitSmartChartDtoFactory: IVisitSmartChartDtoFactory
    {
        /// <summary>
        /// The string mapper is reused for CcHpi, review of systems, physical exam and plan.
        /// </summary>
        public readonly IAutoTypeMapper<SmartChartAction, SmartChartStringDto> _stringActionMapper;
        public readonly IAutoTypeMapper<SmartChartAction, SmartChartServicePerformedDto> _servicePerformedActionMapper;
        public readonly IAutoTypeMapper<SmartChartAction, SmartChartServiceOrderedDto> _serviceOrderedActionMapper;
        public readonly IAutoTypeMapper<SmartChartAction, SmartChartDiagnosisDto> _diagnosisActionMapper;
        public readonly IAutoTypeMapper<SmartChartAction, SmartChartMedicationsDto> _medicationActionMapper;

        public VisitSmartChartDtoFactory(IAutoTypeMapper<SmartChartAction, SmartChartStringDto> stringActionMapper,
                                        IAutoTypeMapper<SmartChartAction, SmartChartServicePerformedDto> servicePerformedActionMapper,
                                         IAutoTypeMapper<SmartChartAction, SmartChartServiceOrderedDto> serviceOrderedActionMapper,
                                         IAutoTypeMapper<SmartChartAction, SmartChartDiagnosisDto> diagnosisActionMapper,
                                         IAutoTypeMapper<SmartChartAction, SmartChartMedicationsDto> medicationActionMapper)
        {
            _stringActionMapper = stringActionMapper;
            _servicePerformedActionMapper = servicePerformedActionMapper;
            _serviceOrderedActionMapper = serviceOrderedActionMapper;
            _diagnosisActionMapper = diagnosisActionMapper;
            _medicationActionMapper = medicationActionMapper;
        }

        public VisitSmartChartDto CreateVisitSmartChartDto(VisitSmartChart visitSmartChart)
        {
            // The null-conditional chain yields null when the chart or its action relation is
            // null.
            var items = visitSmartChart?.SmartChartActionVisitSmartChart?.GetReadOnlyList();

            // With no actions the result is null, not an empty DTO, so callers must handle null.
            if (items == null || items.Count <=0)
                return null;

            var visitSmartChartDto = new VisitSmartChartDto();

            // An action whose type Guid matches none of the branches below is skipped without
            // error.
            foreach (var item in items)
            {
                if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddCcHpi)
                {
                    // Text sections hold a single value, so if two CcHpi actions exist the later
                    // one in the list wins. The same holds for the other text sections.
                    visitSmartChartDto.CcHpi = _stringActionMapper.Map(item);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddReviewOfSystems)
                {
                    visitSmartChartDto.ReviewOfSystems = _stringActionMapper.Map(item);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddPhysicalExam)
                {
                    visitSmartChartDto.PhysicalExam = _stringActionMapper.Map(item);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddSP)
                {
                    // Lists are created on first use, so a section with no actions stays null
                    // rather than becoming an empty list.
                    visitSmartChartDto.ServicesPerformed ??= new List<SmartChartServicePerformedDto>();
                    var servicePerformed = _servicePerformedActionMapper.Map(item);
                    visitSmartChartDto.ServicesPerformed.Add(servicePerformed);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddSO)
                {
                    visitSmartChartDto.ServicesOrdered ??= new List<SmartChartServiceOrderedDto>();
                    var servicePerformed = _serviceOrderedActionMapper.Map(item);
                    visitSmartChartDto.ServicesOrdered.Add(servicePerformed);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddDiagnosis)
                {
                    visitSmartChartDto.Diagnoses ??= new List<SmartChartDiagnosisDto>();
                    var dxs = _diagnosisActionMapper.Map(item);
                    visitSmartChartDto.Diagnoses.Add(dxs);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddPlan)
                {
                    visitSmartChartDto.Plan = _stringActionMapper.Map(item);
                }
                else if (item.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddMedication)
                {
                    visitSmartChartDto.Medications ??= new List<SmartChartMedicationsDto>();
                    var medication = _medicationActionMapper.Map(item);
                    visitSmartChartDto.Medications.Add(medication);
                }
            }

            // If every action had an unmatched type, a non-null DTO with all sections null is
            // still returned.
            return visitSmartChartDto;
        }

    }
}
