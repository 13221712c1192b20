namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutageDetail
    {
        public int OutageStatusLevel { get; set; }
        public string Text { get; set; }
    }
}
