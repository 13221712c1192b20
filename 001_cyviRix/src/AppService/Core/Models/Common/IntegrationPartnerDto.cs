/*
 * An integration partner's Guid and display name.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class IntegrationPartnerDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
