namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmActionDetail
    {
        public string Detail { get; set; }
        public AppService.Core.Models.Visits.DetailsTypes DetailType { get; set; }
    }
}
