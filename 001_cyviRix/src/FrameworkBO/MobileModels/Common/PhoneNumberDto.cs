/*
 * Carries one phone number string together with its phone type name and type identifiers.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class PhoneNumberDto
    {
        public string PhoneTypeName { get; set; }
        public Guid PhoneTypeNameUid { get; set; }
        
        public string PhoneNumber { get; set; }
        public Guid? PhoneTypeId { get; set; }
    }
}
