/*
 * Pairs a person's Guid with a birth date and an email address, both kept as strings.
 */
using System;

namespace AppService.Core.Models.Identity
{
    public class PortalUserDataComfirmationDto
    {
        public string DateOfBirth { get; set; }
        public string EmailAddress { get; set; }
        public Guid PersonUid { get; set; }
    }
}
