/*
 * Groups a corporation's key and name with two email and four phone values, each a plain string
 * with no format checks.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class CorporationContactInformationDto
    {
        public Guid CorporationUid { get; set; }
        public string Name { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Phone4 { get; set; }
    }
}
