using System;

namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class HospitalRound
    {
        public Guid HospitalRoundUid { get; set; }
    }
}
