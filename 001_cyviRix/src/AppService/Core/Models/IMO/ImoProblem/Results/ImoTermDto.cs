namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoTermDto
    {
        public object PrimaryDiagnosis { get; set; }
    }
}
