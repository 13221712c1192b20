using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.VisitCheckout;

namespace AppService.Core.Models.FND.DST
{
    public class DPNDto
    {
        public Guid DpnGroupId { get; set; }
        public int MaxNodeLevel { get; set; }
        public string Name { get; set; }
        public string Node0Description { get; set; }
        public string Node1Description { get; set; }
        public string Node2Description { get; set; }
        public string Node3Description { get; set; }
        public string Node4Description { get; set; }
        public string Notes { get; set; }
        public List<RelDpnGroupDpnNodeDto> RelDpnGroupDpnNodeList { get; set; }
        public bool RequiredComplete { get; set; }
        public bool isAnswered { get; set; }
        public bool isNew { get; set; }
        public bool isPreSelected { get; set; }
    }
}
