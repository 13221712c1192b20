namespace AppService.Core.Models.FindControl
{
    public class FcPharmacyClearinghouseDto
    {
        public class InterfaceDetailsDto
        {
            public object ProductionModeSettings { get; set; }
            public bool TestMode { get; set; }
            public object TestModeSettings { get; set; }
        }

        public string ClinicName { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public bool InactivateFaxOnly { get; set; }
        public bool Inactive { get; set; }
        public FcPharmacyClearinghouseDto.InterfaceDetailsDto InterfaceDetails { get; set; }
        public string Notes { get; set; }
        public object Providers { get; set; }
        public string SenderID { get; set; }
    }
}
