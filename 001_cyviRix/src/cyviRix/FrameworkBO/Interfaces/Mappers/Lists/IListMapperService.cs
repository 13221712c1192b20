/*
 * Converts list-related business objects into DTOs: diagnosis relations, diagnosis category groups
 * and list filters.
 */
using AppService.Core.Models.Lists;
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Mappers.Lists
{
    public interface IListMapperService
    {
        List<ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis> MapToChargeTicketDiagnosis(RelChargeTicketCategoryDiagnosis diagnosis);
        /// <summary>
        /// Groups the given diagnoses under one category, with the display order supplied by the
        /// caller rather than read from the category.
        /// </summary>
        ChargeTicketDiagnosisGroupDto MapToChargeTicketDiagnosisGroupDto(ListDiagnosisCategory category, short displayOrder, IEnumerable<RelChargeTicketCategoryDiagnosis> diagnoses);
        ExternalPatientFilterDto MapToExternalPatientFilterDto(ListFilter listFilter);
    }
}
