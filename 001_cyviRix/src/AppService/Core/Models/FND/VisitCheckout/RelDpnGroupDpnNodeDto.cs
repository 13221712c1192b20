using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.Favorite;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class RelDpnGroupDpnNodeDto
    {
        public object Default { get; set; }
        public int DisplayOrder { get; set; }
        public DpnNodeDto DpnNode { get; set; }
        public bool IsMultiSelect { get; set; }
        public bool IsNodeLeaf { get; set; }
        public int NodeLevel { get; set; }
        public string Notes { get; set; }
        public bool PreSelected { get; set; }
        public List<RelDpnGroupDpnNodeDto> RelDpnGroupDpnNodeChildList { get; set; }
        public Guid RelDpnGroupDpnNodeId { get; set; }
        public bool Required { get; set; }
        public bool Selected { get; set; }
    }
}
