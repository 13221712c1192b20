/*
 * Pairs an optional vaccine type id with its display name.
 */
using System;

namespace AppService.Core.Models.Defaults
{
    public class TypeofVaccineBaseDto
    {
        public Guid? TypeofVaccineId { get; set; }
        public string TypeofVaccineName { get; set; }
    }
}
