/*
 * A patient program with Guid, external id and name.
 */
using System;
namespace AppService.Core.Models.Common
{
    public class PatientProgramDto
    {
        public string ExternalId { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
