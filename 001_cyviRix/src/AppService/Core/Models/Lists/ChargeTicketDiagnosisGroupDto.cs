/*
 * One diagnosis group on a charge ticket: Icd9, Icd10 and lexical codes, a category, a display
 * order and its nested diagnoses.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Lists
{
    public class ChargeTicketDiagnosisGroupDto
    {
        /// <summary>
        /// One diagnosis in the group. DiagnosisCode10 is typed object, while DiagnosisCode9 is a
        /// string.
        /// </summary>
        public class ChargeTicketDiagnosis
        {
            public Guid ChargeTicketDiagnosisId { get; set; }
            public object DiagnosisCode10 { get; set; }
            public string DiagnosisCode9 { get; set; }
            public string DiagnosisName { get; set; }
            public int DisplayOrder { get; set; }
        }

        public string Description { get; set; }
        /// <summary>
        /// Has no default, so it is null until set.
        /// </summary>
        public List<AppService.Core.Models.Lists.ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis> Diagnoses { get; set; }
        public string DiagnosisCategoryId { get; set; }
        public string DiagnosisCategoryName { get; set; }
        /// <summary>
        /// A short here, while the nested ChargeTicketDiagnosis.DisplayOrder is an int.
        /// </summary>
        public short DisplayOrder { get; set; }
        public string Dsm { get; set; }
        public string Icd10Code { get; set; }
        public object Icd10HccModelCat { get; set; }
        public object Icd10Rafs { get; set; }
        public string Icd9Code { get; set; }
        public string LexCode { get; set; }
    }
}
