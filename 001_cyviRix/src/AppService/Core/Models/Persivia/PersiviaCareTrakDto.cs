using System;

namespace AppService.Core.Models.Persivia
{
    public class PersiviaCareTrakDto
    {
        public Guid VisitUid { get; set; }
    }
}
