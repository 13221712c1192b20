namespace AppService.Core.Models.FND.Observation
{
    public class FndRelObservationCustomUserDto
    {
        public string ObservationItemId { get; set; }
    }
}
