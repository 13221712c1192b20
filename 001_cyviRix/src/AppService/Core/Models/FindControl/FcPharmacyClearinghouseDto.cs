using System;

namespace AppService.Core.Models.FindControl
{
    public class FcPharmacyClearinghouseDto
    {
        public class InterfaceDetailsDto
        {
        }

        public string ClinicName { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public object InactivateFaxOnly { get; set; }
        public bool Inactive { get; set; }
        public FindDetails InterfaceDetails { get; set; }
        public Guid[] InterfaceDetailsDto.Providers { get; set; }
        public string Notes { get; set; }
        public object Providers { get; set; }
        public string SenderID { get; set; }
    }
}
