using System.Collections.Generic;

namespace AppService.Core.Models.Lists
{
    public class ChargeTicketDiagnosisGroupDto
    {
        public class ChargeTicketDiagnosis
        {
            public string ChargeTicketDiagnosisId { get; set; }
            public object DiagnosisCode10 { get; set; }
            public object DiagnosisCode9 { get; set; }
            public string DiagnosisName { get; set; }
            public int DisplayOrder { get; set; }
        }

        public List<AppService.Core.Models.Lists.ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis> Diagnoses { get; set; }
        public string DiagnosisCategoryId { get; set; }
        public string DiagnosisCategoryName { get; set; }
        public short DisplayOrder { get; set; }
    }
}
