using System.Collections.Generic;

namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoTermDto
    {
        public class ImoDiagnosisDto
        {
            public string Description { get; set; }
            public string Dsm { get; set; }
            public string Icd10Code { get; set; }
            public string Icd10Description { get; set; }
            public string Icd10HccModelCat { get; set; }
            public List<string> Icd10Rafs { get; set; }
            public string Icd9Code { get; set; }
            public string LexCode { get; set; }
            public bool NonSpecificCodeFlag { get; set; }
            public string ParentLexicalCode { get; set; }
            public string PrimaryLexicalCode { get; set; }
            public string PrimaryLexicalDescription { get; set; }
            public string SnomedCode { get; set; }
        }

        public ImoDiagnosisDto PrimaryDiagnosis { get; set; }
    }
}
