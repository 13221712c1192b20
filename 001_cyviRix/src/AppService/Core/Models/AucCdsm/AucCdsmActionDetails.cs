namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmActionDetails
    {
        public object DebugDetails { get; set; }
        public object Details { get; set; }
        public string Error { get; set; }
        public bool HasDetails { get; set; }
    }
}
