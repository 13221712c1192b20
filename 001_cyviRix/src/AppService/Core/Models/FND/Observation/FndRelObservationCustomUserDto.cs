/*
 * Carries only the observation item id of a custom-user observation link.
 */
using System;

namespace AppService.Core.Models.FND.Observation
{
    public class FndRelObservationCustomUserDto
    {
        public Guid ObservationItemId { get; set; }
    }
}
