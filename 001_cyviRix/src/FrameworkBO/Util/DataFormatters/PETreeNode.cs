using System.Collections.Generic;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// A node of the physical-exam tree the visit source builds (parent system, system, symptom, description);
    /// children keep the order they were added in.
    /// </summary>
    public class PETreeNode
    {
        private readonly LinkedList<PETreeNode> children = new LinkedList<PETreeNode>();

        public PETreeNode() : this(string.Empty) { }
        public PETreeNode(string name) : this(name, false, false) { }
        public PETreeNode(string name, bool abnormal, bool isDeleted) { Name = name; Abnormal = abnormal; IsDeleted = isDeleted; }

        public string Name { get; set; }
        public bool Abnormal { get; set; }
        public bool IsDeleted { get; set; }

        public LinkedList<PETreeNode> GetChildren() { return children; }

        public void Add(PETreeNode child) { children.AddLast(child); }

        /// <summary>The first child with this name, or null.</summary>
        public PETreeNode Contains(string name)
        {
            foreach (PETreeNode child in children)
            {
                if (child.Name == name)
                    return child;
            }
            return null;
        }
    }
}
