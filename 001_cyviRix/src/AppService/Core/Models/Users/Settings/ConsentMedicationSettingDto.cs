using System;

namespace AppService.Core.Models.Users.Settings
{
    public class ConsentMedicationSettingDto
    {
        public string DrugName { get; set; }

        /// <summary>Two settings are equal when they name the same drug (case-insensitive), so a set of them can be probed by drug name.</summary>
        public override bool Equals(object obj)
        {
            return obj is ConsentMedicationSettingDto other && string.Equals(DrugName, other.DrugName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return DrugName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(DrugName);
        }
    }
}
