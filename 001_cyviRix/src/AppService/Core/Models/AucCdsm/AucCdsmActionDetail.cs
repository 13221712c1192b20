namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmActionDetail
    {
        public enum DetailsTypes
        {
        }

        public string Detail { get; set; }
        public AucCdsmActionDetail.DetailsTypes DetailType { get; set; }
    }
}
