using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Lists
{
    public class ChargeTicketDiagnosisGroupDto
    {
        public class ChargeTicketDiagnosis
        {
        }

        public Guid ChargeTicketDiagnosis.ChargeTicketDiagnosisId { get; set; }
        public List<AppService.Core.Models.Lists.ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis> Diagnoses { get; set; }
        public string DiagnosisCategoryId { get; set; }
        public string DiagnosisCategoryName { get; set; }
        public short DisplayOrder { get; set; }
    }
}
