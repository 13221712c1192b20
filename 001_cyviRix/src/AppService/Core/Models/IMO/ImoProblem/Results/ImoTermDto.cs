namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoTermDto
    {
        public class ImoDiagnosisDto
        {
        }

        public object PrimaryDiagnosis { get; set; }
    }
}
