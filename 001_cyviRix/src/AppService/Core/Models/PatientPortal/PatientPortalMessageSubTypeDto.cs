/*
 * A message subtype's Guid and display name.
 */
using System;

namespace AppService.Core.Models.PatientPortal
{
    public class PatientPortalMessageSubTypeDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
