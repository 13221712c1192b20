/*
 * Inputs for a time frame: a base date to add to, optional birth, death and event dates, a time
 * span unit number, a value string and a UserBirthDate flag.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class TimeFrameInputDto
    {
        public DateTime AddToDate { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? DeathDate { get; set; }
        public DateTime? EventDate { get; set; }
        public Guid Id { get; set; }
        public int TimespanUnit { get; set; }
        public bool UserBirthDate { get; set; }
        public string Value { get; set; }
    }
}
