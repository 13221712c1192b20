using System;

namespace AppService.Core.Models.InteliChart
{
    public class SendDocumentDataCallbackDto
    {
        public Guid VendorDocumentId { get; set; }
    }
}
