namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoTermDto
    {
        public Coding PrimaryDiagnosis { get; set; }
    }
}
