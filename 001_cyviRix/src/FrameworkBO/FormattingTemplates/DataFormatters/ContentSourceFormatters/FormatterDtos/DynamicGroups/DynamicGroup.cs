/*
 * Describes dynamic groups for XML serialization. A DynamicGroup writes Type and Name as
 * attributes and each value as a repeated Value element with no wrapper. A DynamicGroupList
 * repeats DynamicGroup elements under its name, and a DynamicGroupsContainer holds several lists
 * as DynamicGroups elements beside a GroupingId attribute.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.DynamicGroups
{
    public class DynamicGroup
    {
        [XmlAttribute("Type")]
        public string Type { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("Value")]
        public List<string> Values { get; set; }
    }

    public class DynamicGroupList
    {
        public string Name { get; set; }

        [XmlElement("DynamicGroup")]
        public List<DynamicGroup> Groups { get; set; }
    }

    public class DynamicGroupsContainer
    {
        [XmlAttribute("GroupingId")]
        public string GroupingId { get; set; }

        [XmlElement("DynamicGroups")]
        public List<DynamicGroupList> GroupLists { get; set; }
    }
}
