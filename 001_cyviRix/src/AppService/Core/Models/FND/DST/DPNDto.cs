/*
 * Describes a note group with five level captions, answer and selection flags, and a list of
 * group-node links, and turns its selected part into XML through ToXElement. The root always
 * carries the group id and name; captions and notes are added only when non-empty, and nodes only
 * when HasSelected is true, so an unanswered group serializes to a bare root.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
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

        /// <summary>
        /// The note as saved in VisitProcedure.DpnXml: a Dpn root (group and level captions) holding a Node element per
        /// selected node, nested as the tree is; FndVisitProcedureService.WalkNode and DpnTextFormatter read it back.
        /// </summary>
        public XElement ToXElement()
        {
            // Name falls back to an empty string because XAttribute rejects a null value; the
            // group id is written even when it is Guid.Empty.
            var root = new XElement("Dpn", new XAttribute("DpnGroupUid", DpnGroupId), new XAttribute("Name", Name ?? string.Empty));
            var captions = new[] { Node0Description, Node1Description, Node2Description, Node3Description, Node4Description };
            for (int i = 0; i < captions.Length; i++)
            {
                // Blank captions are skipped, so the numbering can have gaps: captions set only at
                // levels 0 and 2 yield Node0Description and Node2Description, with no
                // Node1Description.
                if (!string.IsNullOrEmpty(captions[i]))
                {
                    root.Add(new XAttribute("Node" + i + "Description", captions[i]));
                }
            }
            if (!string.IsNullOrEmpty(Notes))
            {
                root.Add(new XAttribute("Notes", Notes));
            }
            // A null list gives a root with attributes only.
            foreach (var node in RelDpnGroupDpnNodeList ?? new List<RelDpnGroupDpnNodeDto>())
            {
                if (node.HasSelected())
                {
                    // Every top-level node receives Guid.Empty as its argument.
                    root.Add(node.ToXElement(Guid.Empty));
                }
            }
            return root;
        }
    }
}
