using System;

namespace AppService.Core.Models.FNC.AddIn
{
    public class AddInDto
    {
        public Guid AddInTypeUid { get; set; }
    }
}
