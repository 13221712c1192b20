/*
 * Holds a postal address as text fields plus county code and name; ZipUid keys the zip record
 * alongside the Zip string.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcAddressDto
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountyCode { get; set; }
        public string CountyName { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public Guid ZipUid { get; set; }
    }
}
