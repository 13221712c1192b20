namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoTermDto
    {
        public class ImoDiagnosisDto
        {
            public string Description { get; set; }
            public string Dsm { get; set; }
            public string Icd10Code { get; set; }
            public string Icd10HccModelCat { get; set; }
            public object Icd10Rafs { get; set; }
            public string Icd9Code { get; set; }
            public string LexCode { get; set; }
        }

        public ImoDiagnosisDto PrimaryDiagnosis { get; set; }
    }
}
