namespace AppService.Core.Models.Users.Settings
{
    public class ConsentMedicationSettingDto
    {
        public string DrugName { get; set; }
    }
}
