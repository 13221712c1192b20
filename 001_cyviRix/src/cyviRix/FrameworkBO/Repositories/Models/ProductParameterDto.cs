/*
 * A named product parameter with one nullable slot for each value kind: bool, Guid, int, string
 * and XML.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class ProductParameterDto
    {
        public Guid ProductParameterUid { get; set; }

        public string Name { get; set; }

        public bool? BoolValue { get; set; }

        public Guid? GuidValue { get; set; }

        public int? IntValue { get; set; }

        public string StringValue { get; set; }

        public string XmlValue { get; set; }
    }
}
