/*
 * A device status: its Guid and its display name.
 */
using System;

namespace AppService.Core.Models.History
{
    public class MedicalDeviceStatusDto
    {
        public Guid MedicalDeviceStatusUid { get; set; }
        public string Name { get; set; }
    }
}
