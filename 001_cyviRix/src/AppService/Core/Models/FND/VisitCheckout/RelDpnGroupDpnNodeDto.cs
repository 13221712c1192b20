/*
 * Holds one node of a tree of DPN group nodes with its selection state, and turns the selected
 * part of that tree into nested Node XML elements. ToXElement walks RelDpnGroupDpnNodeChildList,
 * keeping only children for which HasSelected finds a selection at or below them, and hands each
 * node's RelDpnGroupDpnNodeId down as its children's parent id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AppService.Core.Models.FND.Favorite;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class RelDpnGroupDpnNodeDto
    {
        public string Default { get; set; }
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

        /// <summary>True when this node or any node below it is selected.</summary>
        public bool HasSelected()
        {
            // Any stops at the first child whose subtree holds a selection; a null child list
            // counts as having no children.
            return Selected || (RelDpnGroupDpnNodeChildList != null && RelDpnGroupDpnNodeChildList.Any(child => child.HasSelected()));
        }

        /// <summary>The node and its selected descendants as a Node element of the saved DPN XML.</summary>
        public XElement ToXElement(Guid parentRelDpnGroupDpnNodeId)
        {
            // A missing DpnNode is replaced by an empty one so the reads below need no null
            // checks.
            var node = DpnNode ?? new DpnNodeDto();
            // Name takes SelectedName when non-empty, else Name, else empty; e.g. SelectedName ""
            // and Name "Pain" writes Name="Pain". The id and Level attributes are always written.
            var element = new XElement("Node",
                new XAttribute("RelDpnGroupDpnNodeUid", RelDpnGroupDpnNodeId),
                new XAttribute("Level", NodeLevel),
                new XAttribute("Name", (string.IsNullOrEmpty(node.SelectedName) ? node.Name : node.SelectedName) ?? string.Empty));
            // Optional attributes are added only when they carry a value: empty strings, false and
            // Guid.Empty are left out rather than written blank.
            if (!string.IsNullOrEmpty(node.ExternalId)) element.Add(new XAttribute("Id", node.ExternalId));
            if (!string.IsNullOrEmpty(node.NaturalLanguage)) element.Add(new XAttribute("NaturalLanguage", node.NaturalLanguage));
            if (!string.IsNullOrEmpty(node.Conjunctor)) element.Add(new XAttribute("Conjunctor", node.Conjunctor));
            if (!string.IsNullOrEmpty(Notes)) element.Add(new XAttribute("Notes", Notes));
            if (node.ExcludeFromReport) element.Add(new XAttribute("ExcludeFromReport", true));
            if (node.FindTableId != Guid.Empty) element.Add(new XAttribute("FindTableUid", node.FindTableId));
            if (node.FindId != Guid.Empty) element.Add(new XAttribute("FindUid", node.FindId));
            // Called with Guid.Empty, a node gets no parent attribute; each child receives this
            // node's RelDpnGroupDpnNodeId instead.
            if (parentRelDpnGroupDpnNodeId != Guid.Empty) element.Add(new XAttribute("ParentRelDpnGroupDpnNodeUid", parentRelDpnGroupDpnNodeId));
            // This node's own element is built whether or not it is selected; only descendants are
            // filtered.
            foreach (var child in RelDpnGroupDpnNodeChildList ?? new List<RelDpnGroupDpnNodeDto>())
            {
                // A child with nothing selected anywhere below is dropped with its whole subtree;
                // e.g. children A (selected), B (unselected, selected grandchild C) and D
                // (unselected leaf) yield A and B containing C, without D.
                if (child.HasSelected())
                {
                    element.Add(child.ToXElement(RelDpnGroupDpnNodeId));
                }
            }
            return element;
        }
    }
}
