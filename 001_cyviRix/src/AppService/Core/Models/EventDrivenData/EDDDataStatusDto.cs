/*
 * Reports the data state of one profile, identified by ProfileId.
 */
using System;

namespace AppService.Core.Models.EventDrivenData
{
    public class EDDDataStatusDto
    {
        public EDDDataStates DataState { get; set; }
        public Guid ProfileId { get; set; }
    }
}
