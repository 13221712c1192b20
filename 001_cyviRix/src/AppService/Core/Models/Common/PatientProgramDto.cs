namespace AppService.Core.Models.Common
{
    public class PatientProgramDto
    {
        public string ExternalId { get; set; }
    }
}
