namespace AppService.Core.Models.FND.AppointmentHistory
{
    public class AppointmentHistoryDtos
    {
        public object AppointmentHistoriesDto { get; set; }
    }
}
