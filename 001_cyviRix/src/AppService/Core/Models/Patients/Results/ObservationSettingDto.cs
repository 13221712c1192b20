namespace AppService.Core.Models.Patients.Results
{
    public class ObservationSettingDto
    {
        public string MiscUid { get; set; }
        public string Name { get; set; }
    }
}
